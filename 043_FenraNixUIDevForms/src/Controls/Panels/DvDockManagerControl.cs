using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Panels
{
    /// <summary>
    /// The dock pages control: each page is a DvDockDocument over a tabbed document of the
    /// document manager; the selected page fills the control.
    /// </summary>
    internal class DvDockManagerControl : Panel, IDockPagesControl, IVisualControl
    {
        private readonly DocumentManager _manager = new DocumentManager();
        private readonly List<IDockElement> _pages = new List<IDockElement>();

        public IControlVisualController VisualController { get; }
        public DockViewType ViewType { get; } = DockViewType.Tabs;
        public IList<IDockElement> Pages => _pages;
        public IDockElement ActivePage { get; private set; }

        public DvDockManagerControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        public IDockElement CreatePage(string id)
        {
            var document = new Document { Manager = _manager, Container = this };
            var page = new DvDockDocument(id, document, this) { Dock = DockStyle.Fill };
            document.Control = page;
            _pages.Add(page);
            Controls.Add(page);
            ActivatePage(page);
            return page;
        }

        internal void ActivatePage(DvDockDocument page)
        {
            if (ActivePage is DvDockDocument old && old != page)
            {
                old.IsActive = false;
                ((Document)old.Document).IsSelected = false;
            }

            ActivePage = page;
            page.LoadContent();
            page.BringToFront();
            _manager.View.ActiveDocument = page.Document;
            ((Document)page.Document).IsSelected = true;
            page.IsActive = true;
        }

        internal void ClosePage(DvDockDocument page)
        {
            _pages.Remove(page);
            Controls.Remove(page);
            if (ActivePage == page)
            {
                ActivePage = null;
                if (_pages.Count > 0)
                    ActivatePage((DvDockDocument)_pages[_pages.Count - 1]);
            }
            page.RaiseClosed();
        }
    }
}
