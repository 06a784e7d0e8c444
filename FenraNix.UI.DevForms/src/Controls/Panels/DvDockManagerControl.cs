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
    /// document manager, whose view shows the pages' tabs; the selected page fills the control,
    /// the others hidden. A tab's close button asks its page (OnClosing).
    /// </summary>
    internal class DvDockManagerControl : Panel, IDockPagesControl, IVisualControl
    {
        private readonly DocumentManager _manager = new DocumentManager();
        private readonly List<IDockElement> _pages = new List<IDockElement>();

        public IControlVisualController VisualController { get; }
        public DockViewType ViewType { get; } = DockViewType.Tabs;
        public IList<IDockElement> Pages => _pages;
        public IDockElement ActivePage { get => _activePage; set => ActivatePage((DvDockDocument)value); }
        private IDockElement _activePage;

        public DvDockManagerControl()
        {
            VisualController = new WinFormsControlInfo(this);
            _manager.ContainerControl = this;
            _manager.View.DocumentActivated += (s, e) => ActivatePage((DvDockDocument)e.Document.Control);
            _manager.View.DocumentClosing += (s, e) =>
            {
                // A page no one asked closes here, out of the pages too.
                var page = (DvDockDocument)e.Document.Control;
                page.OnClosing(e);
                if (!e.Cancel)
                {
                    page.Close();
                    e.Cancel = true;
                }
            };
        }

        public IDockElement CreatePage(string id)
        {
            var document = new Document { Manager = _manager, Container = this };
            // Made as large as the control: a container control starts at no size, at which the
            // scrolling controls it gets (the window's layout) fail to lay out under Mono.
            var page = new DvDockDocument(id, document, this) { Dock = DockStyle.Fill, Visible = false, Size = ClientSize };
            document.Control = page;
            _pages.Add(page);
            Controls.Add(page);
            _manager.View.AddDocument(document);
            if (ActivePage == null)
                ActivatePage(page);
            return page;
        }

        internal void ActivatePage(DvDockDocument page)
        {
            if (ActivePage is DvDockDocument old && old != page)
            {
                old.IsActive = false;
                ((Document)old.Document).IsSelected = false;
                old.Visible = false;
            }

            _activePage = page;
            page.LoadContent();
            _manager.View.ActiveDocument = page.Document;
            ((Document)page.Document).IsSelected = true;
            page.IsActive = true;
            // Shown once active, so what follows its visibility (its ribbon's merge) sees it so.
            page.Visible = true;
            page.BringToFront();
        }

        internal void ClosePage(DvDockDocument page)
        {
            _pages.Remove(page);
            Controls.Remove(page);
            page.Document.Dispose();
            if (ActivePage == page)
            {
                _activePage = null;
                if (_pages.Count > 0)
                    ActivatePage((DvDockDocument)_pages[_pages.Count - 1]);
            }
            page.RaiseClosed();
        }
    }
}
