namespace VPhone.Framework
{
    /// <summary>
    /// File and folder names: those of FenraNix and the Zalledor core.
    /// </summary>
    public static class PathHelper
    {
        public static string CorrectFileName(string fileName) => FenraNix.Utils.PathHelper.CorrectFileName(fileName);

        public static string CorrectDirectoryName(string directoryName) => FenraNix.Utils.PathHelper.CorrectFileName(directoryName);

        public static string GetTempFileName(string extension) => Zalledor.AllarenPathHelper.GetTempFileName(extension);
    }
}
