/*
 * Wraps a DevExpress dock document as a container control exposing its caption, close and float
 * permissions, lifecycle flags and content through IDockElementLegacy. Activate and Close hand the
 * work to DvDockManagerControl. LoadContent, OnClosing and RaiseClosed are internal entry points
 * for the manager side, and disposal of the underlying document also leads to RaiseClosed. The
 * nested Info class maps IsLoaded, IsSelected, IsActive, the floating state and the view type to a
 * visibility state. OnVisibleChanged is raised wherever one of those inputs changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.DevForms.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Panels
{
    internal class DvDockDocument : ContainerControl, IDockElementLegacy
    {
        private readonly Info _controlInfo;
        /// <summary>
        /// Set when Close is requested through this object, whereas IsClosed is set only once
        /// RaiseClosed runs; OnClosing relies on this flag to learn whether a handler asked to
        /// close.
        /// </summary>
        private bool _closed;

        public event EventHandler Loaded;
        public event EventHandler CloseButtonClicked;
        public event EventHandler Closed;

        internal DvDockManagerControl ManagerControl { get; }

        internal BaseDocument Document { get; }

        public string Id { get; }
        public bool IsLoaded { get; private set; }
        public bool IsClosed { get; private set; }
        public bool IsActive { get; internal set; }
        public bool IsSelected { get; private set; }

        public string Caption
        {
            get => Document.Caption;
            set => Document.Caption = value;
        }

        public new object Content
        {
            get => Controls.GetContentFormControlCollection();
            set
            {
                // Reference comparison: reassigning the same object does not rebuild the child
                // controls.
                if (Content == value)
                    return;

                Controls.SetContentFormControlCollection(value);

                // Focus moves into new content only when this document is active and focused, to
                // the first descendant, in the order Recursive yields, that is a tab stop,
                // selectable and of nonzero size.
                if (value != null && IsActive && Focused && Controls.Count > 0)
                {
                    var c = Controls.Cast<Control>()
                        .Recursive(x => x.Controls.Cast<Control>())
                        .FirstOrDefault(x => x.TabStop && x.CanSelect && x.Width > 0 && x.Height > 0);

                    if (c != null)
                        ActiveControl = c;
                }
            }
        }

        public bool AllowClose
        {
            // DefaultBoolean.Default counts as allowed; only an explicit False blocks, and the
            // setter never writes Default.
            get => Document.Properties.AllowClose != DevExpress.Utils.DefaultBoolean.False;
            set => Document.Properties.AllowClose = value ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }

        public bool AllowFloating
        {
            get => Document.Properties.AllowFloat != DevExpress.Utils.DefaultBoolean.False;
            set => Document.Properties.AllowFloat = value ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }

        public DvDockDocument(string id, BaseDocument document, DvDockManagerControl managerControl)
        {
            _controlInfo = new Info(this);
            Id = id;

            AutoScroll = true;

            Document = document;
            ManagerControl = managerControl;

            // Disposed
            ((Component)Document).Disposed += (s, e) => RaiseClosed();

            // IsSelectedChanged
            if (Document is Document tabbedDocument)
                tabbedDocument.IsSelectedChanged += OnTabbedDocumentIsSelectedChanged;
        }

        public void Activate() => ManagerControl.ActivatePage(this);
        public void Close()
        {
            // Guarantees ClosePage runs at most once per instance.
            if (_closed)
                return;
            _closed = true;
            ManagerControl.ClosePage(this);
        }

        internal void OnClosing(DocumentCancelEventArgs e)
        {
            // With a CloseButtonClicked handler present, the close is cancelled unless the handler
            // called Close during the invocation. For example, if a handler shows a prompt and the
            // user declines, _closed stays false, so e.Cancel becomes true and the tab remains.
            // With no handler, or while disposing or already closed, the close goes ahead
            // untouched.
            var ev = CloseButtonClicked;
            if (_closed || e.Document.IsDisposing || ev == null)
                return;

            ev(this, EventArgs.Empty);
            e.Cancel = !_closed;
        }
        private void OnTabbedDocumentIsSelectedChanged(object sender, DocumentEventArgs e)
        {
            if (Document is Document tabbedDocument)
            {
                var isSelected = tabbedDocument.IsSelected;
                if (IsSelected != isSelected)
                {
                    IsSelected = isSelected;

                    // The visibility notice is raised only when the view's active document is not
                    // in this document's container; a null ActiveDocument compares as null against
                    // this container.
                    if (Document.Manager.View.ActiveDocument?.Container != Document.Container)
                        _controlInfo.OnVisibleChanged();
                }
            }
        }
        private void DetachEvents()
        {
            if (Document is Document tabbedDocument)
                tabbedDocument.IsSelectedChanged -= OnTabbedDocumentIsSelectedChanged;
        }

        /// <summary>
        /// Idempotent: IsLoaded is set before Loaded fires, so handlers see true and a re-entrant
        /// call does not raise the event again. The wrapper itself is returned as the loaded
        /// content.
        /// </summary>
        internal object LoadContent()
        {
            if (!IsLoaded)
            {
                IsLoaded = true;
                Loaded?.Invoke(this, EventArgs.Empty);
                _controlInfo.OnVisibleChanged();
            }

            return this;
        }

        internal void RaiseClosed()
        {
            if (!IsClosed)
            {
                // Captured before the flags are cleared, so the visibility notice fires only if
                // the document was showing as selected.
                var selected = IsSelected;

                IsClosed = true;
                IsSelected = false;
                IsActive = false;

                // Unhooks selection events so a closed document no longer reacts to the DevExpress
                // document.
                DetachEvents();

                if (selected)
                    _controlInfo.OnVisibleChanged();

                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        // IControlInfo

        public IControlVisualController VisualController => _controlInfo;
        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);

        // Info

        private class Info : WinFormsControlInfo
        {
            /// <summary>
            /// &amp;&amp; binds tighter than ||, so an unloaded document is always Unselected.
            /// Example: loaded, not selected, not floating, Tabs view gives Unselected. The same
            /// document floating gives Loaded, or Active once IsActive is true.
            /// </summary>
            public override ControlVisibilityState State
            {
                get
                {
                    var control = (DvDockDocument)Control;
                    if (!IsVisible)
                        return ControlVisibilityState.Invisible;

                    if (!control.IsLoaded || !control.IsSelected && !control.Document.IsFloating && control.ManagerControl.ViewType == DockViewType.Tabs)
                        return ControlVisibilityState.Unselected;

                    if (!control.IsActive)
                        return ControlVisibilityState.Loaded;

                    return ControlVisibilityState.Active;
                }
            }
            
            public Info(Control control) : base(control) { }
        }
    }
}
