namespace FenraNix.IO
{
    /// <summary>
    /// Static file helpers of FenraNix.IO. Its users only name it (046 aliases it as File); they call
    /// no member of it.
    /// </summary>
    public static class File
    {
    }
}
