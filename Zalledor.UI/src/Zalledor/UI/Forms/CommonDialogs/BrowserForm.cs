using System;
using System.Windows.Forms;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// A window that shows one page (a help file, a web address) in a WebBrowser.
    /// </summary>
    public class BrowserForm : ZalledorForm
    {
        private readonly WebBrowser m_browser;

        /// <summary>
        /// The flag says the address is a local file path rather than a URL.
        /// </summary>
        public BrowserForm(string address, string title, bool localFile)
        {
            Text = title;
            Width = 900;
            Height = 700;
            StartPosition = FormStartPosition.CenterParent;

            m_browser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(m_browser);

            m_browser.Url = localFile ? new Uri(System.IO.Path.GetFullPath(address)) : new Uri(address);
        }
    }
}
