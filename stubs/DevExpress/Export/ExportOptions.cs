// Plain stand-in for DevExpress v19.2 (not served here): the export options the pivot grid's
// ExportToXlsx takes (DevExpress.Export, DevExpress.XtraPrinting). The stand-in's export writes the
// shown rows as text whatever the options say.
using DevExpress.Utils;

namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }
}

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }

    public class XlsxExportOptionsEx
    {
        public XlsxExportOptionsEx(TextExportMode textExportMode) { TextExportMode = textExportMode; }

        public TextExportMode TextExportMode { get; set; }
        public DevExpress.Export.ExportType ExportType { get; set; }
        public DefaultBoolean AllowGrouping { get; set; }
        public DefaultBoolean AllowHyperLinks { get; set; }
        public bool ExportHyperlinks { get; set; } = true;
    }
}
