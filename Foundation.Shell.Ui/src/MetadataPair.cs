/*
 * Holds one label and its value, both set only at initialization.
 */
namespace Foundation.Shell.Ui
{
    public sealed class MetadataPair
    {
        public string Label { get; init; }
        public string Value { get; init; }
    }
}
