namespace Foundation.AI.MarkItDown;

/// <summary>Converts files to Markdown with the registered <see cref="IDocumentConverter"/>s.</summary>
public interface IMarkItDown
{
    /// <summary>
    /// Converts the file with the first converter that accepts it.
    /// Throws <see cref="NotSupportedException"/> when no converter accepts the file.
    /// </summary>
    Task<ConversionResult> ConvertFileAsync(string path, CancellationToken ct = default);
}
