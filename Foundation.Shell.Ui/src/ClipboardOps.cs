using System.Collections.Specialized;
using System.Windows;

namespace Foundation.Shell.Ui;

/// <summary>
/// Cut/copy/paste of file paths through the system clipboard: a file-drop list plus the shell's
/// "Preferred DropEffect" (move for cut, copy for copy), so Windows Explorer understands it too.
/// </summary>
public static class ClipboardOps
{
    private const string DropEffectFormat = "Preferred DropEffect";
    private const int DropEffectCopy = 1;
    private const int DropEffectMove = 2;

    public static void Copy(string[] paths) => Put(paths, DropEffectCopy);

    public static void Cut(string[] paths) => Put(paths, DropEffectMove);

    /// <summary>What a paste would do now and with which paths; (None, []) when no files are on the clipboard.</summary>
    public static (PasteIntent Intent, string[] Paths) Peek()
    {
        try
        {
            if (!Clipboard.ContainsFileDropList()) return (PasteIntent.None, Array.Empty<string>());
            var list = Clipboard.GetFileDropList();
            var paths = new string[list.Count];
            list.CopyTo(paths, 0);
            return (IsCut() ? PasteIntent.Move : PasteIntent.Copy, paths);
        }
        catch
        {
            return (PasteIntent.None, Array.Empty<string>());
        }
    }

    /// <summary>After a cut has been pasted its sources are gone, so the clipboard is cleared.</summary>
    public static void ClearIfCut()
    {
        try
        {
            if (IsCut()) Clipboard.Clear();
        }
        catch { }
    }

    private static bool IsCut()
    {
        if (Clipboard.GetData(DropEffectFormat) is not MemoryStream stream) return false;
        var bytes = stream.ToArray();
        return bytes.Length >= 4 && (BitConverter.ToInt32(bytes, 0) & DropEffectMove) != 0;
    }

    private static void Put(string[] paths, int dropEffect)
    {
        if (paths is null || paths.Length == 0) return;
        var list = new StringCollection();
        list.AddRange(paths);
        var data = new DataObject();
        data.SetFileDropList(list);
        data.SetData(DropEffectFormat, new MemoryStream(BitConverter.GetBytes(dropEffect)));
        try { Clipboard.SetDataObject(data, copy: true); }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogWarning("[ClipboardOps] clipboard write failed: " + ex.Message);
        }
    }
}
