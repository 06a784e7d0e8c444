using System;
using System.IO;
using System.Text;

namespace FenraNix.Utils
{
    /// <summary>
    /// Runs a save-to-stream / restore-from-stream method against UTF-8 text.
    /// </summary>
    public static class StreamHelper
    {
        public static string SaveToString(Action<Stream> saveToStream)
        {
            using (var memStream = new MemoryStream())
            {
                saveToStream.Invoke(memStream);

                // The save method may have closed the stream; its buffer is still readable.
                return Encoding.UTF8.GetString(memStream.ToArray()).TrimStart('\uFEFF');
            }
        }
        /// <summary>
        /// Null or empty content restores from an empty stream.
        /// </summary>
        public static void RestoreFromString(Action<Stream> restoreFromStream, string content)
        {
            using (var stream = new MemoryStream(string.IsNullOrEmpty(content) ? new byte[0] : Encoding.UTF8.GetBytes(content)))
                restoreFromStream.Invoke(stream);
        }
    }
}
