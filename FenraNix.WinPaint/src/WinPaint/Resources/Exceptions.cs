namespace FenraNix.WinPaint.Resources
{
    /// <summary>
    /// Error messages of the editor (written from the keys its callers use).
    /// </summary>
    internal static class Exceptions
    {
        public static string ObjectAlreadyRegisterException => "The object is already watched by an undo/redo manager.";
        public static string OpenFileException => "The file could not be opened.";
        public static string SaveFileException => "The file could not be saved.";
    }
}
