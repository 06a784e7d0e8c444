using FenraNix.Collections;
using FenraNix.Reports.Expressions;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using FenraNix.UI.ComponentModel;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Model for report view.
    /// </summary>
    public enum ReportViewType
    {
        /// <summary>
        /// Default statement for report view.
        /// </summary>
        [global::FenraNix.UI.Annotations.UIIcon(typeof(Resources.Icons), "view_source_16x16")]
        Source,
        /// <summary>
        /// View with variable number of columns within current page.
        /// </summary>
        [global::FenraNix.UI.Annotations.UIIcon(typeof(Resources.Icons), "view_complex_16x16")]
        Complex,
        /// <summary>
        /// Extension view.
        /// </summary>
        [global::FenraNix.UI.Annotations.UIIcon(typeof(Resources.Icons), "view_extension_16x16")]
        Extension,
        /// <summary>
        /// View whose columns are given at run time.
        /// </summary>
        Dynamic
    }
}
