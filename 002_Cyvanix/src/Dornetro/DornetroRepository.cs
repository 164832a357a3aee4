namespace Cyvanix.Dornetro
{
	using System.IO;
	using UnityEngine;

	/*
	 * AssetDataRepositoryファイル構造の定義
	 * Assets/Dornetro/Repository  //ルートフォルダ
	 *          /<subfolder>        //フォルダ 
	 *          /file.fren          //ファイル
	 * 
	*/

	/// <summary>
	/// Dornetroで扱うリポジトリのパスを取り扱うクラス
	/// </summary>
	public static class DornetroRepository
	{
		//リポジトリの相対パスのルートです。
		public static string RelativePath { get { return "Assets/Dornetro/Repository"; } }

		//指定したパスがリポジトリ以下の.frenファイルのパスであるか
		//testExists	: ファイルが存在する必要がある場合はTrue
		public static bool IsDornetroDocumentOnRepository(string path, bool testExists)
		{
			if (path == null) return false;

			if (!path.StartsWith(RelativePath)) return false;
			if (!path.EndsWith(".fren")) return false;
			// The path is relative to the project, so it is joined to the current directory before
			// the file check.
			return !testExists || File.Exists(Directory.GetCurrentDirectory() + "/" + path);
		}

		//指定したパスがリポジトリディレクトリのパスであるかを取る
		//testExists	: ディレクトリが存在する必要がある場合はTrue
		public static bool IsRepository(string path, bool testExists)
		{
			if (path == null) return false;

			if (!path.StartsWith(RelativePath)) return false;
			return !testExists || Directory.Exists(Directory.GetCurrentDirectory() + "/" + path);
		}


		//DornetroRepositoryが含まれていて、そのサブフォルダのパスを返す
		//例)"Assets/Dornetro/Repository/sub/test.fren" -> "Assets/Dornetro/Repository/sub"
		public static string GetRepositorySubfolder(string path,bool testExists)
		{
			if ( !IsDornetroDocumentOnRepository(path,testExists)){
				return null;//Repository/以下のデータでなければ返却しない。
			}

			// The prefix is cut before splitting, so relPath keeps its leading slash and index 0
			// is always empty. Example: "Assets/Dornetro/Repository/sub/test.fren" gives
			// "/sub/test.fren", which splits into "", "sub", "test.fren" and returns
			// "Assets/Dornetro/Repository/sub". A file in the root folder, "/test.fren", splits
			// into "", "test.fren" and gives the root folder.
			var relPath = path.Substring(RelativePath.Length).Replace('\\', '/');
			//第一階層のフォルダ名を返却する。
			//最初のフォルダ名を探す
			var splitDirs = relPath.Split('/');
			if (splitDirs.Length > 2)
			{
				return RelativePath+"/"+splitDirs[1];
			}
			return RelativePath;
		}
	}
}
