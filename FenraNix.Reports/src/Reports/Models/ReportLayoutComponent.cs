/*
 * Serves as the base for layout components that subclasses within this assembly clone.
 */
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Models
{
    public abstract class ReportLayoutComponent : ReportModelBase
    {
        internal ReportLayoutComponent() { }

        internal abstract ReportLayoutComponent Clone();
    }
}
