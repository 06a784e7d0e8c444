using System.Collections.Generic;
using System.Text;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui;

/// <summary>One key/value row inside a metadata section.</summary>
public sealed class MetadataPair
{
    public string Label { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}

/// <summary>
/// A titled group of related metadata rows (for example "Camera" or
/// "Exposure").
/// </summary>
public sealed class MetadataSection
{
    public string Title { get; set; } = string.Empty;
    public List<MetadataPair> Pairs { get; } = new();

    /// <summary>
    /// The single textual value copied when the user activates the section
    /// (clicks the card or presses the per-section copy button). When null
    /// the section is not copyable.
    /// </summary>
    public string? CopyValue { get; set; }

    /// <summary>
    /// Optional companion URL opened alongside the copy when the user
    /// activates the section with a modifier key (Ctrl). Used by the
    /// Location section to open the coordinates in a maps site while
    /// keeping the plain coordinates in the clipboard.
    /// </summary>
    public string? MapsUrl { get; set; }
}

/// <summary>
/// The full set of readable metadata for one image: always file/image
/// basics, plus camera, exposure, GPS, and authoring data when the file's
/// Exif/GPS IFDs carry them. Sections and rows are ordered for display.
/// </summary>
public sealed class ImageMetadata
{
    /// <summary>
    /// Display order follows insertion order, so whoever builds the sections decides the order they
    /// appear in.
    /// </summary>
    public List<MetadataSection> Sections { get; init; } = new();

    /// <summary>
    /// Clipboard-ready rendering: sections separated by a blank line, with
    /// each row on its own "Label: Value" line. Used by the Copy metadata
    /// button.
    /// </summary>
    public string ToText()
    {
        var sb = new StringBuilder();
        foreach (var section in Sections)
        {
            // Rows are joined with a bare '\n' rather than the platform newline, so the copied
            // text never contains carriage returns.
            sb.Append(section.Title).Append('\n');
            foreach (var pair in section.Pairs)
            {
                // Each row is indented two spaces under its section title, e.g. "  ISO: 200".
                sb.Append("  ").Append(pair.Label).Append(": ").Append(pair.Value).Append('\n');
            }
            sb.Append('\n');
        }
        // TrimEnd drops the blank line after the last section and any trailing newline, so pasted
        // text ends on the final row.
        return sb.ToString().TrimEnd('\n');
    }
}
