using System.IO;

namespace FenraNix.WinPaint.Resources
{
    internal static class ResourceBytes
    {
        /// <summary>
        /// Bytes of an embedded resource named FenraNix.WinPaint.Resources.{name}.
        /// </summary>
        public static byte[] Read(string name)
        {
            // The name is appended to a fixed namespace prefix, so callers pass only the
            // resource's file name, such as "colorpicker_cursor.cur".
            using (var stream = typeof(ResourceBytes).Assembly.GetManifestResourceStream("FenraNix.WinPaint.Resources." + name))
            using (var memory = new MemoryStream())
            {
                // The whole stream is copied, and the buffer then becomes a new byte array.
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
