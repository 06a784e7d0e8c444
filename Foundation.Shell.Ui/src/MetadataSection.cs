using System.Collections.Generic;

namespace Foundation.Shell.Ui
{
    public sealed class MetadataSection
    {
        public string Title { get; init; }
        /// <summary>
        /// Starts as an empty list, so binding needs no null check, even though an initializer can
        /// still pass null.
        /// </summary>
        public List<MetadataPair> Pairs { get; init; } = new();

        /// <summary>
        /// An optional single value that can be offered for copying to the clipboard.
        /// Null when the section has nothing to copy.
        /// </summary>
        public string? CopyValue { get; init; }

        /// <summary>
        /// An optional map link for the section. Null when the section has no location.
        /// </summary>
        public string? MapsUrl { get; init; }
    }
}
