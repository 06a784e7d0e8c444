/*
 * Holds a chart's name together with its layout text.
 */
namespace FenraNix.Reports.Models
{
    public sealed class ChartTemplate
    {
        public string Name { get; set; }
        public string Layout { get; set; }
    }
}
