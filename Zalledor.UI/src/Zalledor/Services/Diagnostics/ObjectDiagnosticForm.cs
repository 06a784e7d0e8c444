using System.Windows.Forms;
using FenraNix.UI.WinForms.Controls.Views;
using Zalledor.UI.Forms;

namespace Zalledor.Services.Diagnostics
{
    /// <summary>
    /// The C# object browser of the diagnostics: the members of an object (public and not, static
    /// too), opened into a tree.
    /// </summary>
    public class ObjectDiagnosticForm : ZalledorForm
    {
        private readonly ObjectBrowserControl m_browser = new ObjectBrowserControl { Dock = DockStyle.Fill };

        public ObjectDiagnosticForm()
        {
            Text = "Object Browser";
            Width = 800;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(m_browser);
        }

        /// <summary>
        /// The object shown at the root of the tree.
        /// </summary>
        public object BrowseObject
        {
            get => m_browser.Value;
            set => m_browser.Value = value;
        }
    }
}
