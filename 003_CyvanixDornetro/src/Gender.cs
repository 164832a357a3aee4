namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Gender of an item or avatar; stored by name. Both is Male and Female together, so ANDing the
    /// genders of several items gives the gender they all fit.
    /// </summary>
    [System.Flags]
    public enum Gender : byte
    {
        None = 0,
        Male = 1,
        Female = 2,
        Both = 3,
    }
}
