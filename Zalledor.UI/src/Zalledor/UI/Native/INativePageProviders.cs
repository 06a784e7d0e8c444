using System;
using System.Windows.Forms;
using Zalledor.Data.DT;

namespace Zalledor.UI.Native
{
    /// <summary>
    /// Adds a tab page to a native record window; exported under the window's GUID as contract
    /// name.
    /// </summary>
    public interface INativePageAppendProvider
    {
        Control CreatePage(IDT dt);
        string PageName(IDT dt);
        /// <summary>
        /// Lower values place the page earlier.
        /// </summary>
        float PageOrder(IDT dt);
    }

    /// <summary>
    /// An appended page with an identity of its own, by which layout providers hide it.
    /// </summary>
    public interface INativePageAppendProviderWithGuid
    {
        Guid PageGuid(IDT dt);
    }

    /// <summary>
    /// Decides which pages of a native record window are hidden; exported under the window's GUID.
    /// </summary>
    public interface INativePageLayoutProvider
    {
        /// <summary>
        /// True to hide the page, false to show it, null to leave it to the window.
        /// </summary>
        bool? NativPageInHideMode(IDT dt, string nativPageUID);
    }
}
