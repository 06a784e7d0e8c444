// Plain stand-in for DevExpress v19.2 WinForms (not served here): dock panels and documents
// (DevExpress.XtraBars.Docking, DevExpress.XtraBars.Docking2010.Views[.Tabbed]). A dock panel is a
// WinForms Panel docked to a side of its form; closing can be cancelled by ClosingPanel. A
// documents view shows its documents' tabs (a caption and a close button each) as a WinForms tool
// strip at the top of its manager's container; closing a document can be cancelled by
// DocumentClosing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Left, Right, Top, Bottom, Fill }

    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockAsTabbedDocument { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool AllowDockBottom { get; set; } = true;
    }

    public class DockPanelCancelEventArgs : CancelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; }
    }
    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    /// <summary>The client area of a dock panel.</summary>
    public class ControlContainer : Panel { }

    /// <summary>A panel docked to a side of its form.</summary>
    public class DockPanel : Panel
    {
        private DockingStyle _dock = DockingStyle.Left;

        public DockPanel() { CustomHeaderButtons = new BaseButtonCollection(this); }

        public event DockPanelCancelEventHandler ClosingPanel;
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public DockManager DockManager { get; internal set; }
        public BaseButtonCollection CustomHeaderButtons { get; }

        public new DockingStyle Dock
        {
            get => _dock;
            set
            {
                _dock = value;
                base.Dock = value == DockingStyle.Top ? DockStyle.Top : value == DockingStyle.Bottom ? DockStyle.Bottom
                    : value == DockingStyle.Right ? DockStyle.Right : value == DockingStyle.Fill ? DockStyle.Fill
                    : value == DockingStyle.Float ? DockStyle.None : DockStyle.Left;
            }
        }

        /// <summary>Closes the panel unless a ClosingPanel handler cancels.</summary>
        public void Close()
        {
            var e = new DockPanelCancelEventArgs(this);
            ClosingPanel?.Invoke(this, e);
            if (e.Cancel) return;
            DockManager?.OnPanelClosed(this);
            Parent?.Controls.Remove(this);
            Dispose();
        }
    }

    /// <summary>Creates dock panels on its form and tracks the active one.</summary>
    public class DockManager : Component
    {
        private DockPanel _activePanel;
        public DockManager() { }
        public DockManager(ContainerControl form) { Form = form; }
        public ContainerControl Form { get; set; }
        public event EventHandler ActivePanelChanged;

        public DockPanel ActivePanel
        {
            get => _activePanel;
            set
            {
                if (_activePanel == value) return;
                _activePanel = value;
                value?.BringToFront();
                value?.Focus();
                ActivePanelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel { DockManager = this };
            panel.Dock = dock;
            Form?.Controls.Add(panel);
            return panel;
        }

        internal void OnPanelClosed(DockPanel panel)
        {
            if (_activePanel == panel) ActivePanel = null;
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class DocumentProperties
    {
        public DefaultBoolean AllowClose { get; set; }
        public DefaultBoolean AllowFloat { get; set; }
    }

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }
    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public class DocumentCancelEventArgs : CancelEventArgs
    {
        public DocumentCancelEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }
    public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

    /// <summary>A document of a documents view: a caption over a control.</summary>
    public class BaseDocument : Component
    {
        private string _caption;
        internal event EventHandler CaptionChanged;
        /// <summary>Shown on its tab; its control carries it as its text, as a tab page does.</summary>
        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                if (Control != null) Control.Text = value;
                CaptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public Control Control { get; set; }
        public DocumentProperties Properties { get; } = new DocumentProperties();
        public bool IsFloating { get; set; }
        public bool IsDisposing { get; private set; }
        public object Container { get; set; }
        public DocumentManager Manager { get; set; }
        protected override void Dispose(bool disposing)
        {
            IsDisposing = true;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The documents of a manager, each a tab on a strip: clicking its caption activates it
    /// (DocumentActivated), its close button closes it unless DocumentClosing cancels.
    /// </summary>
    public class BaseView : Component
    {
        private readonly ToolStrip _tabs = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly Dictionary<BaseDocument, ToolStripItem[]> _items = new Dictionary<BaseDocument, ToolStripItem[]>();
        private BaseDocument _activeDocument;

        public event DocumentEventHandler DocumentActivated;
        public event DocumentCancelEventHandler DocumentClosing;
        public DocumentManager Manager { get; internal set; }

        public BaseDocument ActiveDocument
        {
            get => _activeDocument;
            set
            {
                _activeDocument = value;
                foreach (var pair in _items)
                    pair.Value[0].Font = new Font(_tabs.Font, pair.Key == value ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        public void AddDocument(BaseDocument document)
        {
            var caption = new ToolStripButton(document.Caption);
            var close = new ToolStripButton("×") { ToolTipText = "Close" };
            caption.Click += (s, e) =>
            {
                ActiveDocument = document;
                DocumentActivated?.Invoke(this, new DocumentEventArgs(document));
            };
            close.Click += (s, e) =>
            {
                var args = new DocumentCancelEventArgs(document);
                DocumentClosing?.Invoke(this, args);
                if (!args.Cancel)
                    document.Dispose();
            };
            document.CaptionChanged += (s, e) => caption.Text = document.Caption;
            document.Disposed += (s, e) =>
            {
                _items.Remove(document);
                _tabs.Items.Remove(caption);
                _tabs.Items.Remove(close);
            };
            _items.Add(document, new ToolStripItem[] { caption, close });
            _tabs.Items.AddRange(new ToolStripItem[] { caption, close });
            if (Manager?.ContainerControl is Control container && _tabs.Parent != container)
                container.Controls.Add(_tabs);
            // Docked first, so the documents fill what the strip leaves.
            _tabs.SendToBack();
        }
    }

    /// <summary>Owner of a documents view.</summary>
    public class DocumentManager : Component
    {
        private BaseView _view;
        public DocumentManager() { View = new BaseView(); }
        public Control ContainerControl { get; set; }
        public BaseView View { get => _view; set { _view = value; _view.Manager = this; } }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    /// <summary>A document of a tabbed view; IsSelected follows the selected tab.</summary>
    public class Document : BaseDocument
    {
        private bool _isSelected;
        public event DocumentEventHandler IsSelectedChanged;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                IsSelectedChanged?.Invoke(this, new DocumentEventArgs(this));
            }
        }
    }
}
