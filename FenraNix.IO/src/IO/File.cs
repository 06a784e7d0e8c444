namespace FenraNix.IO
{
    /// <summary>
    /// Static file helpers of FenraNix.IO. Its users only name it (in a using alias); they call
    /// no member of it.
    /// </summary>
    public static class File
    {
    }
}
