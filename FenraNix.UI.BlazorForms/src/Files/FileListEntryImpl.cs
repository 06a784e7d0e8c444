using System;
using System.IO;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Controls;

namespace FenraNix.UI.BlazorForms.Files;

/// <summary>
/// A file the browser's file input holds, as the script reports it (its id in the input's list and
/// its metadata). Its data is read from the browser through the owning editor when first asked for.
/// </summary>
internal class FileListEntryImpl : IFileListEntry
{
    private Stream _data;

    public event EventHandler OnDataRead;

    internal FileEditControl Owner { get; set; }

    public int Id { get; set; }
    public DateTime LastModified { get; set; }
    public string Name { get; set; }
    public long Size { get; set; }
    public string Type { get; set; }
    public string RelativePath { get; set; }

    /// <summary>
    /// One stream for the entry's life, so its position tells how much has been read.
    /// </summary>
    public Stream Data => _data ??= Owner.OpenFileStream(this);

    public async Task<IFileListEntry> ToImageFileAsync(string format, int maxWidth, int maxHeight)
    {
        return await Owner.ConvertToImageFileAsync(this, format, maxWidth, maxHeight);
    }

    internal void RaiseOnDataRead()
    {
        OnDataRead?.Invoke(this, EventArgs.Empty);
    }
}
