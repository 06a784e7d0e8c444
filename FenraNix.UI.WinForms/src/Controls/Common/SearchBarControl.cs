using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Controls.Editors;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A unidirectional editor control that allows to search target control. Contains a text box and search button.
    /// </summary>
    /// <seealso cref="TextEditControl" />
    /// <seealso cref="ISearchBarControl"/>
    public class SearchBarControl : TextEditControl, ISearchBarControl
    {
        /// <summary>
        /// Gets or sets the target control.
        /// </summary>
        /// <value>
        /// The target control.
        /// </value>
        public IControl TargetControl { get; set; }
    }
}
