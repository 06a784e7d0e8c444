/*
 * Classifies a file name into a storage category by its final extension, then supplies a display
 * label and a fixed display color for each category. The lookup table is built once and only read
 * afterwards. Label and Color are plain switches over the category. Every function depends only on
 * its argument and falls back to Other, or its fallback label and color, for anything it does not
 * list.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Foundation.Shell.Ui.Storage;

/// <summary>Extension -> category table and the per-segment fallback palette. Pure function of the path.</summary>
public static class StorageCategoryRules
{
    /// <summary>
    /// Keys are bare extensions without the dot, matched case-insensitively. Each entry is an
    /// indexer assignment, so a duplicate key would not throw; the later line would silently
    /// replace the earlier category. To move an extension between groups, edit its existing entry
    /// rather than adding a second one.
    /// </summary>
    private static readonly Dictionary<string, StorageCategory> _byExtension = new(System.StringComparer.OrdinalIgnoreCase)
    {
        ["txt"] = StorageCategory.Documents, ["md"] = StorageCategory.Documents, ["rtf"] = StorageCategory.Documents,
        ["pdf"] = StorageCategory.Documents, ["doc"] = StorageCategory.Documents, ["docx"] = StorageCategory.Documents,
        ["odt"] = StorageCategory.Documents, ["xls"] = StorageCategory.Documents, ["xlsx"] = StorageCategory.Documents,
        ["ods"] = StorageCategory.Documents, ["ppt"] = StorageCategory.Documents, ["pptx"] = StorageCategory.Documents,
        ["odp"] = StorageCategory.Documents, ["epub"] = StorageCategory.Documents, ["mobi"] = StorageCategory.Documents,
        ["pages"] = StorageCategory.Documents, ["numbers"] = StorageCategory.Documents, ["key"] = StorageCategory.Documents,
        ["jpg"] = StorageCategory.Images, ["jpeg"] = StorageCategory.Images, ["png"] = StorageCategory.Images,
        ["gif"] = StorageCategory.Images, ["bmp"] = StorageCategory.Images, ["tif"] = StorageCategory.Images,
        ["tiff"] = StorageCategory.Images, ["heic"] = StorageCategory.Images, ["heif"] = StorageCategory.Images,
        ["webp"] = StorageCategory.Images, ["svg"] = StorageCategory.Images, ["ico"] = StorageCategory.Images,
        ["psd"] = StorageCategory.Images, ["raw"] = StorageCategory.Images, ["arw"] = StorageCategory.Images,
        ["nef"] = StorageCategory.Images, ["cr2"] = StorageCategory.Images, ["cr3"] = StorageCategory.Images,
        ["orf"] = StorageCategory.Images, ["dng"] = StorageCategory.Images, ["rw2"] = StorageCategory.Images,
        ["mp4"] = StorageCategory.Video, ["m4v"] = StorageCategory.Video, ["mov"] = StorageCategory.Video,
        ["mkv"] = StorageCategory.Video, ["avi"] = StorageCategory.Video, ["wmv"] = StorageCategory.Video,
        ["flv"] = StorageCategory.Video, ["webm"] = StorageCategory.Video, ["mpeg"] = StorageCategory.Video,
        ["mpg"] = StorageCategory.Video, ["3gp"] = StorageCategory.Video, ["mts"] = StorageCategory.Video,
        ["m2ts"] = StorageCategory.Video,
        ["mp3"] = StorageCategory.Audio, ["m4a"] = StorageCategory.Audio, ["aac"] = StorageCategory.Audio,
        ["flac"] = StorageCategory.Audio, ["wav"] = StorageCategory.Audio, ["ogg"] = StorageCategory.Audio,
        ["opus"] = StorageCategory.Audio, ["wma"] = StorageCategory.Audio, ["aiff"] = StorageCategory.Audio,
        ["aif"] = StorageCategory.Audio,
        ["zip"] = StorageCategory.Archives, ["7z"] = StorageCategory.Archives, ["rar"] = StorageCategory.Archives,
        ["tar"] = StorageCategory.Archives, ["gz"] = StorageCategory.Archives, ["bz2"] = StorageCategory.Archives,
        ["xz"] = StorageCategory.Archives, ["zst"] = StorageCategory.Archives, ["iso"] = StorageCategory.Archives,
        ["dmg"] = StorageCategory.Archives, ["cab"] = StorageCategory.Archives, ["wim"] = StorageCategory.Archives,
        ["vhd"] = StorageCategory.Archives, ["vhdx"] = StorageCategory.Archives,
        ["cs"] = StorageCategory.Code, ["fs"] = StorageCategory.Code, ["vb"] = StorageCategory.Code,
        ["c"] = StorageCategory.Code, ["h"] = StorageCategory.Code, ["cpp"] = StorageCategory.Code,
        ["cc"] = StorageCategory.Code, ["cxx"] = StorageCategory.Code, ["hpp"] = StorageCategory.Code,
        ["hxx"] = StorageCategory.Code, ["m"] = StorageCategory.Code, ["mm"] = StorageCategory.Code,
        ["swift"] = StorageCategory.Code, ["go"] = StorageCategory.Code, ["rs"] = StorageCategory.Code,
        ["py"] = StorageCategory.Code, ["pyw"] = StorageCategory.Code, ["rb"] = StorageCategory.Code,
        ["pl"] = StorageCategory.Code, ["lua"] = StorageCategory.Code, ["js"] = StorageCategory.Code,
        ["mjs"] = StorageCategory.Code, ["cjs"] = StorageCategory.Code, ["ts"] = StorageCategory.Code,
        ["tsx"] = StorageCategory.Code, ["jsx"] = StorageCategory.Code, ["vue"] = StorageCategory.Code,
        ["svelte"] = StorageCategory.Code, ["java"] = StorageCategory.Code, ["kt"] = StorageCategory.Code,
        ["scala"] = StorageCategory.Code, ["clj"] = StorageCategory.Code, ["php"] = StorageCategory.Code,
        ["sh"] = StorageCategory.Code, ["bash"] = StorageCategory.Code, ["zsh"] = StorageCategory.Code,
        ["fish"] = StorageCategory.Code, ["ps1"] = StorageCategory.Code, ["psm1"] = StorageCategory.Code,
        ["sql"] = StorageCategory.Code, ["yaml"] = StorageCategory.Code, ["yml"] = StorageCategory.Code,
        ["toml"] = StorageCategory.Code, ["json"] = StorageCategory.Code, ["xml"] = StorageCategory.Code,
        ["html"] = StorageCategory.Code, ["htm"] = StorageCategory.Code, ["css"] = StorageCategory.Code,
        ["scss"] = StorageCategory.Code, ["sass"] = StorageCategory.Code, ["less"] = StorageCategory.Code,
        ["exe"] = StorageCategory.Apps, ["msi"] = StorageCategory.Apps, ["dll"] = StorageCategory.Apps,
        ["app"] = StorageCategory.Apps, ["pkg"] = StorageCategory.Apps, ["deb"] = StorageCategory.Apps,
        ["rpm"] = StorageCategory.Apps, ["appx"] = StorageCategory.Apps, ["msix"] = StorageCategory.Apps,
        ["apk"] = StorageCategory.Apps, ["ipa"] = StorageCategory.Apps,
    };

    /// <summary>
    /// Only the text after the last dot counts. E.g. "photo.JPG" gives "jpg", which is Images.
    /// "backup.tar.gz" gives "gz", which is Archives, not a tar-specific category. ".zsh" gives
    /// "zsh", which is Code, because a leading dot is still treated as the separator.
    /// </summary>
    public static StorageCategory For(string fileName)
    {
        // Null or empty names return Other instead of throwing on LastIndexOf.
        if (string.IsNullOrEmpty(fileName)) return StorageCategory.Other;
        int dot = fileName.LastIndexOf('.');
        // No dot at all ("Makefile") or a trailing dot ("notes.") yields Other. An empty extension
        // is never looked up.
        if (dot < 0 || dot == fileName.Length - 1) return StorageCategory.Other;
        // A full path with a dot only in a folder name yields a string like "v2\readme", which no
        // key matches, so it returns Other.
        string ext = fileName.Substring(dot + 1).ToLowerInvariant();
        return _byExtension.TryGetValue(ext, out var c) ? c : StorageCategory.Other;
    }

    /// <summary>
    /// Any value not listed here, including Other itself, gets the label "Other". A category added
    /// to the enum but missing here would silently show as "Other".
    /// </summary>
    public static string Label(StorageCategory c) => c switch
    {
        StorageCategory.Documents => "Documents",
        StorageCategory.Images    => "Images",
        StorageCategory.Video     => "Video",
        StorageCategory.Audio     => "Audio",
        StorageCategory.Archives  => "Archives",
        StorageCategory.Code      => "Code",
        StorageCategory.Apps      => "Apps",
        _                          => "Other",
    };

    /// <summary>
    /// Each listed category has its own fixed RGB value, and every other value shares the fallback.
    /// Inside this class the simple name Color resolves to this method, so the type is written
    /// fully qualified. A new category must be added here and in Label, or it will show the
    /// fallback color and label.
    /// </summary>
    public static Color Color(StorageCategory c) => c switch
    {
        StorageCategory.Documents => System.Windows.Media.Color.FromRgb(0xE8, 0x4D, 0x88),
        StorageCategory.Images    => System.Windows.Media.Color.FromRgb(0xF6, 0xB7, 0x3B),
        StorageCategory.Video     => System.Windows.Media.Color.FromRgb(0x6F, 0x4D, 0xC4),
        StorageCategory.Audio     => System.Windows.Media.Color.FromRgb(0x29, 0xB6, 0xC9),
        StorageCategory.Archives  => System.Windows.Media.Color.FromRgb(0xE6, 0x7E, 0x32),
        StorageCategory.Code      => System.Windows.Media.Color.FromRgb(0x4C, 0x9A, 0x53),
        StorageCategory.Apps      => System.Windows.Media.Color.FromRgb(0x4A, 0x82, 0xD8),
        _                          => System.Windows.Media.Color.FromRgb(0x8A, 0x8A, 0x90),
    };
}
