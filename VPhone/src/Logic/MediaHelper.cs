using System.IO;

namespace VPhone.Logic
{
    public static class MediaHelper
    {
        /// <summary>
        /// The program's sound of that name (Resources/Media/&lt;name&gt;.wav, embedded).
        /// </summary>
        public static Stream LoadMediaFile(string name)
        {
            return typeof(MediaHelper).Assembly.GetManifestResourceStream($"VPhone.Resources.Media.{name}.wav")
                ?? throw new FileNotFoundException(name);
        }
    }
}
