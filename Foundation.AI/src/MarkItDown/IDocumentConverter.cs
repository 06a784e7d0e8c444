namespace Foundation.AI.MarkItDown;

/// <summary>
/// One file-format converter. <see cref="IMarkItDown"/> asks the registered converters in
/// ascending <see cref="Priority"/> and uses the first that accepts the stream.
/// </summary>
public interface IDocumentConverter
{
    string Name { get; }
    int Priority { get; }
    bool Accepts(Stream stream, StreamInfo streamInfo);
    Task<ConversionResult> ConvertAsync(Stream stream, StreamInfo streamInfo, CancellationToken ct = default);
}

/// <summary>What is known about a stream besides its bytes.</summary>
public sealed class StreamInfo
{
    /// <summary>Lower-case extension with its dot, e.g. ".pdf"; null when unknown.</summary>
    public string? Extension { get; init; }
    public string? MimeType { get; init; }
    public string? FileName { get; init; }
}

/// <summary>The Markdown text of a document and its title when the document names one.</summary>
public sealed record ConversionResult(string Markdown, string? Title);
