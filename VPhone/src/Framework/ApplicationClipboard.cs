using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VPhone.Framework
{
    /// <summary>
    /// Files on the clipboard (copied in a file manager), or null when it holds none.
    /// </summary>
    public static class ApplicationClipboard
    {
        public class ClipboardFile
        {
            public string FullFileName { get; set; }
        }

        public static IList<ClipboardFile> GetFromClipboard()
        {
            if (!System.Windows.Forms.Clipboard.ContainsFileDropList())
                return null;
            return System.Windows.Forms.Clipboard.GetFileDropList().Cast<string>()
                .Where(File.Exists)
                .Select(x => new ClipboardFile { FullFileName = x })
                .ToList();
        }
    }
}
