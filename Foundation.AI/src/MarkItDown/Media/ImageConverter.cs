/*
 * Describes an image in Markdown rather than extracting its content. It accepts by MIME type alone
 * and reads only the image header: once to detect the format and once to identify the pixel size.
 * The file name becomes the heading and the title.
 */
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.ImageSharp;

namespace Foundation.AI.MarkItDown.Media;

/// <summary>
/// Images to Markdown: a heading with the file name and a list of the format and pixel size read
/// from the image header.
/// </summary>
public sealed class ImageConverter : IDocumentConverter
{
    public string Name => "Image";
    public int Priority => 0;

    public bool Accepts(Stream stream, StreamInfo streamInfo)
        => streamInfo.MimeType?.StartsWith("image/", StringComparison.OrdinalIgnoreCase) ?? false;

    public async Task<ConversionResult> ConvertAsync(Stream stream, StreamInfo streamInfo, CancellationToken ct = default)
    {
        var format = await Image.DetectFormatAsync(stream).ConfigureAwait(false);
        // Format detection reads from the stream, so it is rewound before the header is read
        // again.
        stream.Position = 0;
        var info = await Image.IdentifyAsync(stream, ct).ConfigureAwait(false);
        var sb = new StringBuilder();
        var title = streamInfo.FileName;
        if (!string.IsNullOrEmpty(title)) sb.Append("# ").AppendLine(title).AppendLine();
        if (format is not null) sb.Append("- **Format:** ").AppendLine(format.Name);
        // For example "- **Size:** 800 x 600 px". A null format or info leaves its line out, so
        // the output can be the heading alone or even empty.
        if (info is not null) sb.Append("- **Size:** ").Append(info.Width).Append(" x ").Append(info.Height).AppendLine(" px");
        return new ConversionResult(sb.ToString(), title);
    }
}

public static class MediaMarkItDownExtensions
{
    public static IServiceCollection AddMarkItDownMedia(this IServiceCollection services)
    {
        services.AddSingleton<IDocumentConverter, ImageConverter>();
        return services;
    }
}
