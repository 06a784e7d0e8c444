namespace FenraNix.Utils
{
    public static class PathHelper
    {
        private const string InvalidFileNameChars = "\"<>|:*?\\/";

        /// <summary>
        /// Replaces each character a Windows file name cannot hold (control characters and
        /// " &lt; &gt; | : * ? \ /) with '_', so "a/b:c" gives "a_b_c".
        /// </summary>
        public static string CorrectFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return fileName;

            var chars = fileName.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
                if (chars[i] < ' ' || InvalidFileNameChars.IndexOf(chars[i]) >= 0)
                    chars[i] = '_';

            return new string(chars);
        }
    }
}
