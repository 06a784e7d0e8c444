/*
 * Kinds of report view column. Each member carries an icon from the design resources for display
 * in the UI.
 */
using FenraNix.Reports.Design.Resources;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Models
{
    public enum ReportViewColumnModelType
    {
        [UIIcon(typeof(Icons), "primarykey_16x16")]
        PrimaryKey = 0,

        [UIIcon(typeof(Icons), "foreignkey_16x16")]
        ForeignKey = 1,

        [UIIcon(typeof(Icons), "column_custom_16x16")]
        Custom = 2
    }
}
