namespace UnityEditor.iOS.Xcode
{
	// similar to  CompilerFileType in Xcode/Model/PBXBuildPhase.h
	internal enum PBXFileType
	{
		NotBuildable, //generic file
		Framework,
		Source,
		Resource,
		CopyFile,
	}

	/// <summary>
	/// Base location that a file path in the project is resolved against.
	/// </summary>
	public enum PBXSourceTree
	{
		Absolute,
		Group,
		Build,
		Developer,
		Sdk,
		Source,
	}
}
