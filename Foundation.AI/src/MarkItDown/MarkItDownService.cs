/*
 * Chooses a Markdown converter for a file and runs it. The injected converters are sorted by
 * Priority once; each call builds a StreamInfo from the path's extension and file name, opens the
 * file, and offers that one stream to each converter in turn until one accepts it. The text
 * converter, with Priority 10, is tried after priority-0 converters such as the image and Office
 * ones. AddMarkItDown registers the service and the text converter; further converters join by
 * registering more IDocumentConverter singletons.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Foundation.AI.MarkItDown;

public sealed class MarkItDownService : IMarkItDown
{
    /// <summary>
    /// Looked up by the lower-cased extension. An extension not listed leaves MimeType null, so a
    /// converter that tests only the MIME type, such as the image one, never accepts that file.
    /// </summary>
    private static readonly Dictionary<string, string> MimeTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        [".pdf"] = "application/pdf",
        [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        [".pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
        [".txt"] = "text/plain",
        [".md"] = "text/markdown",
        [".png"] = "image/png",
        [".jpg"] = "image/jpeg",
        [".jpeg"] = "image/jpeg",
        [".gif"] = "image/gif",
        [".bmp"] = "image/bmp",
    };

    private readonly IReadOnlyList<IDocumentConverter> _converters;

    public MarkItDownService(IEnumerable<IDocumentConverter> converters)
    {
        // OrderBy is stable, so converters of equal priority keep their registration order.
        _converters = converters.OrderBy(c => c.Priority).ToList();
    }

    public async Task<ConversionResult> ConvertFileAsync(string path, CancellationToken ct = default)
    {
        // A path without an extension gives "", which becomes a null Extension and finds no MIME
        // type. "Report.PDF" gives ".pdf" and "application/pdf".
        var ext = Path.GetExtension(path).ToLowerInvariant();
        var info = new StreamInfo
        {
            Extension = ext.Length == 0 ? null : ext,
            MimeType = MimeTypes.TryGetValue(ext, out var mime) ? mime : null,
            FileName = Path.GetFileName(path),
        };

        // The stream is disposed when this method returns, so a converter must finish reading
        // inside ConvertAsync.
        await using var stream = File.OpenRead(path);
        foreach (var converter in _converters)
        {
            ct.ThrowIfCancellationRequested();
            if (!converter.Accepts(stream, info)) continue;
            // Accepts may have peeked at the bytes.
            stream.Position = 0;
            return await converter.ConvertAsync(stream, info, ct).ConfigureAwait(false);
        }
        // Reached when the converter list is empty or when no converter accepted the file.
        throw new NotSupportedException($"No converter accepts '{info.FileName}'.");
    }
}

/// <summary>
/// Converts plain-text files (the extensions below plus any text/* MIME type): the text is the
/// Markdown.
/// </summary>
public sealed class PlainTextConverter : IDocumentConverter
{
    private static readonly HashSet<string> TextExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".txt", ".md", ".markdown", ".csv", ".tsv", ".log", ".json", ".xml", ".yml", ".yaml", ".ini",
        ".cs", ".js", ".ts", ".py", ".rs", ".go", ".java", ".c", ".h", ".cpp", ".hpp", ".sh", ".ps1",
        ".html", ".htm", ".css", ".sql", ".toml",
    };

    public string Name => "Text";
    // Tried after the format-specific converters.
    public int Priority => 10;

    public bool Accepts(Stream stream, StreamInfo streamInfo)
        => (streamInfo.Extension is not null && TextExtensions.Contains(streamInfo.Extension))
           || (streamInfo.MimeType?.StartsWith("text/", StringComparison.OrdinalIgnoreCase) ?? false);

    public async Task<ConversionResult> ConvertAsync(Stream stream, StreamInfo streamInfo, CancellationToken ct = default)
    {
        // leaveOpen leaves disposal to the service's own using.
        using var reader = new StreamReader(stream, leaveOpen: true);
        return new ConversionResult(await reader.ReadToEndAsync(ct).ConfigureAwait(false), null);
    }
}

public static class MarkItDownServiceExtensions
{
    /// <summary>Registers <see cref="IMarkItDown"/> and the plain-text converter.</summary>
    public static IServiceCollection AddMarkItDown(this IServiceCollection services)
    {
        services.AddSingleton<IMarkItDown, MarkItDownService>();
        services.AddSingleton<IDocumentConverter, PlainTextConverter>();
        return services;
    }
}
