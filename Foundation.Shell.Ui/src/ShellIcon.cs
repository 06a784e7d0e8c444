using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui;

/// <summary>
/// Shell icons for files and folders (SHGetFileInfo / the system image list), as frozen WPF
/// images. Plain files share one icon per extension; folders, executables and shortcuts are
/// resolved per path. Returns null when the shell has no icon (or off Windows).
/// </summary>
public static class ShellIcon
{
    private const uint SHGFI_ICON = 0x000000100;
    private const uint SHGFI_SYSICONINDEX = 0x000004000;
    private const uint SHGFI_SMALLICON = 0x000000001;
    private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
    private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
    private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
    private const int SHIL_JUMBO = 0x4;
    private const int ILD_TRANSPARENT = 0x1;

    private static readonly ConcurrentDictionary<string, ImageSource?> Small = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<string, ImageSource?> Jumbo = new(StringComparer.OrdinalIgnoreCase);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

    [DllImport("shell32.dll", EntryPoint = "#727")]
    private static extern int SHGetImageList(int iImageList, ref Guid riid, out IImageList ppv);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool DestroyIcon(IntPtr hIcon);

    [ComImport, Guid("46EB5926-582E-4017-9FDF-E8998DAA0950"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IImageList
    {
        [PreserveSig] int Add(IntPtr hbmImage, IntPtr hbmMask, ref int pi);
        [PreserveSig] int ReplaceIcon(int i, IntPtr hicon, ref int pi);
        [PreserveSig] int SetOverlayImage(int iImage, int iOverlay);
        [PreserveSig] int Replace(int i, IntPtr hbmImage, IntPtr hbmMask);
        [PreserveSig] int AddMasked(IntPtr hbmImage, int crMask, ref int pi);
        [PreserveSig] int Draw(IntPtr pimldp);
        [PreserveSig] int Remove(int i);
        [PreserveSig] int GetIcon(int i, int flags, ref IntPtr picon);
    }

    /// <summary>Small (16 px) shell icon of <paramref name="path"/>.</summary>
    public static ImageSource? Resolve(string path, bool isDirectory)
    {
        if (string.IsNullOrEmpty(path) || !OperatingSystem.IsWindows()) return null;
        return Small.GetOrAdd(CacheKey(path, isDirectory), _ => Load(path, isDirectory));
    }

    /// <summary>256 px shell icon from the system jumbo image list, or null when unavailable.</summary>
    public static ImageSource? ResolveJumbo(string path)
    {
        if (string.IsNullOrEmpty(path) || !OperatingSystem.IsWindows()) return null;
        bool isDirectory = Directory.Exists(path);
        return Jumbo.GetOrAdd(CacheKey(path, isDirectory), _ => LoadJumbo(path, isDirectory));
    }

    private static string CacheKey(string path, bool isDirectory)
    {
        if (isDirectory) return "dir:" + path;
        var ext = Path.GetExtension(path);
        // These carry their own icon, so each file is its own key.
        return ext.ToLowerInvariant() is ".exe" or ".lnk" or ".ico" or ".url" or "" ? "file:" + path : "ext:" + ext;
    }

    private static ImageSource? Load(string path, bool isDirectory)
    {
        try
        {
            var info = new SHFILEINFO();
            uint flags = SHGFI_ICON | SHGFI_SMALLICON;
            uint attrs = 0;
            if (!isDirectory && !File.Exists(path))
            {
                flags |= SHGFI_USEFILEATTRIBUTES;
                attrs = FILE_ATTRIBUTE_NORMAL;
            }
            else if (isDirectory && !Directory.Exists(path))
            {
                flags |= SHGFI_USEFILEATTRIBUTES;
                attrs = FILE_ATTRIBUTE_DIRECTORY;
            }
            SHGetFileInfo(path, attrs, ref info, (uint)Marshal.SizeOf<SHFILEINFO>(), flags);
            return FromHIcon(info.hIcon);
        }
        catch
        {
            return null;
        }
    }

    private static ImageSource? LoadJumbo(string path, bool isDirectory)
    {
        try
        {
            var info = new SHFILEINFO();
            SHGetFileInfo(path, isDirectory ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL, ref info,
                (uint)Marshal.SizeOf<SHFILEINFO>(), SHGFI_SYSICONINDEX);
            var iid = typeof(IImageList).GUID;
            if (SHGetImageList(SHIL_JUMBO, ref iid, out var list) != 0 || list is null) return null;
            IntPtr hIcon = IntPtr.Zero;
            if (list.GetIcon(info.iIcon, ILD_TRANSPARENT, ref hIcon) != 0) return null;
            return FromHIcon(hIcon);
        }
        catch
        {
            return null;
        }
    }

    private static ImageSource? FromHIcon(IntPtr hIcon)
    {
        if (hIcon == IntPtr.Zero) return null;
        try
        {
            var source = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
        finally
        {
            DestroyIcon(hIcon);
        }
    }
}
