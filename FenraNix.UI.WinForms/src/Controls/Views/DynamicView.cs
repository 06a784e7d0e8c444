/*
 * Hosts a view built by a DynamicViewManager inside a WinForms panel and passes the assigned
 * source object on to that manager. When LazyViewCreation is set, a source assigned before the
 * window handle exists is kept in a field and handed over once the handle is created. Destroying
 * the handle disposes the manager. Command keys go to the view helper both before and after the
 * standard WinForms processing.
 */
using System;
using System.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Runtime;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Views
{
    public class DynamicView : System.Windows.Forms.Panel, IDynamicViewControl
    {
        #region Fields

        /// <summary>
        /// Holds the source even while it has not yet been passed to the manager, which happens
        /// with lazy creation before the handle exists.
        /// </summary>
        private object _source = null;

        #endregion

        #region Properties

        private IDynamicViewManager Manager { get; }
        public IControlVisualController VisualController { get; }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                // Composited painting is added only when the static WpfCompatibilityMode is off.
                // It defaults to on, so by default the base parameters are returned unchanged.
                var parms = base.CreateParams;
                if (!WpfCompatibilityMode)
                    parms.ExStyle |= 0x02000000; // WS_EX_COMPOSITED

                return parms;
            }
        }
        
        public object Source
        {
            get { return _source; }
            set
            {
                if (_source != value)
                {
                    _source = value;
                    // Without lazy creation the manager gets every change at once; with it, only
                    // once the handle exists, because OnHandleCreated catches up otherwise.
                    if (!LazyViewCreation || IsHandleCreated)
                        Manager.Source = _source;
                }
            }
        }
        /// <summary>
        /// Reads and writes the flag on the manager's root view, not on this panel.
        /// </summary>
        public bool ReadOnly
        {
            get { return Manager.Root.ReadOnly; }
            set { Manager.Root.ReadOnly = value; }
        }

        /// <summary>
        /// Shared by all instances and read whenever a window handle is created.
        /// </summary>
        public static bool WpfCompatibilityMode { get; set; } = true;
        public bool LazyViewCreation { get; set; }

        #endregion
        #region Constructors

        public DynamicView()
        {
            this.VisualController = new WinFormsControlInfo(this);
            this.Manager = new DynamicViewManager(this);
        }

        #endregion

        #region Overrides

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Passes on a source that was set while no handle existed; the comparison avoids
            // reassigning one the manager already has.
            if (Manager.Source != Source)
                Manager.Source = Source;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // The manager is disposed together with the handle rather than in the control's
            // Dispose.
            base.OnHandleDestroyed(e);
            ((IDisposable)Manager).Dispose();
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Handle key before Preview and before ActiveControl
            if (WinFormsDynamicViewHelper.ProcessWindowCmdKey(this, (DynamicViewManager)Manager, keyData))
                return true;

            if (base.ProcessCmdKey(ref msg, keyData))
                return true;

            // Reached only when neither the helper nor the standard processing consumed the key.
            return WinFormsDynamicViewHelper.ProcessWindowCmdKeyAfter(this, (DynamicViewManager)Manager, keyData);
        }

        #endregion
        #region Deprecated

        [Obsolete("Please use Source instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public UIModelContext ViewContext
        {
            // Returns null when Source holds something other than a UIModelContext.
            get { return Source as UIModelContext; }
            set { Source = value; }
        }

        #endregion
    }
}
