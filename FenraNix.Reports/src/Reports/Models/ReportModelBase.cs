/*
 * Serves as the common base for report model classes, hidden from editor member lists.
 */
using System.ComponentModel;
using FenraNix.UI.Components;

namespace FenraNix.Reports.Models
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ReportModelBase : TreeRelationModelBase { }
}
