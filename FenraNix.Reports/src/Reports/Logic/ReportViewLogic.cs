/*
 * Produces a row style by running the view definition's style delegate on a new GridRowStyle. When
 * there is no delegate, it returns null. Default is a shared, lazily created instance.
 */
using FenraNix.Reports.Data;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace FenraNix.Reports.Logic
{
    public class ReportViewLogic : IReportViewLogic
    {
        #region Fields

        private static ReportViewLogic _default;

        #endregion

        #region Properties

        public static ReportViewLogic Default => _default ?? (_default = new ReportViewLogic());

        #endregion

        #region Methods

        public virtual IGridRowStyle GetStyle(ReportViewValueContext data)
        {
            var styleDelegate = data.View.Definition.Metadata.StyleDelegate;
            if (styleDelegate != null)
            {
                // Each call builds a new style, so a delegate never sees the changes another row
                // made.
                var style = new GridRowStyle();
                styleDelegate(data, style);

                return style;
            }

            return null;
        }

        #endregion
    }
}
