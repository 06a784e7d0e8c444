namespace FenraNix.IO
{
    /// <summary>
    /// Directories come first when links are ordered by type.
    /// </summary>
    public enum FileSystemLinkType
    {
        Directory = 0,
        File = 1,
    }
}
