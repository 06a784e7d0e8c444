using System;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.UI.BlazorForms.Files;

/// <summary>
/// A file received from the browser, with its metadata and content stream.
/// </summary>
internal interface IFileListEntry
{
    DateTime LastModified { get; }

    string Name { get; }

    long Size { get; }

    string Type { get; }

    /// <summary>
    /// Gets or sets a value indicating the path of the file relative to the browser. 
    /// </summary>
    /// <remarks>
    /// This value can be used when receiving dropped folders.  
    /// </remarks>
    string RelativePath { get; set; }

    Stream Data { get; }

    /// <summary>
    /// Produces an image-file version of this entry in the given format, bounded by maxWidth and
    /// maxHeight.
    /// </summary>
    Task<IFileListEntry> ToImageFileAsync(string format, int maxWidth, int maxHeight);

    event EventHandler OnDataRead;
}
