/*
 * Keeps an ordered list of child objects and shows at most one of them at a time inside a WinForms
 * panel. WinFormsControlManager turns each child into a control. A child's control joins the
 * panel's Controls when it first becomes active and stays there, hidden, until the child is
 * removed. Switching hides the old control and shows the new one under a native redraw suspension
 * and a layout update, then raises ActiveChildChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    public class SwitchContentControl : System.Windows.Forms.Panel, ISwitchContentControl
    {
        private readonly IList<object> _children = new List<object>();
        private object _activeChild;
        public event EventHandler ActiveChildChanged;


        #region ILayout

        public IControlVisualController VisualController { get; }

        #endregion

        #region SwitchContentControl

        public object ActiveChild
        {
            get
            {
                // If nothing is active but the list is not empty, reading the property activates
                // the first child through the setter, so the event can fire from a getter.
                if (_activeChild == null && _children.Count > 0)
                    ActiveChild = _children.FirstOrDefault();
                return _activeChild;
            }
            set
            {
                // A null value falls back to the first child, and stays null when the list is
                // empty.
                if (value == null)
                    value = _children.FirstOrDefault();

                if (_activeChild != value)
                {
                    // Native suspension needs a window handle, and the same check guards the
                    // resume in finally so the two stay paired.
                    if (IsHandleCreated)
                        Win32Native.Suspend(this);
                    try
                    {
                        using (ControlManager.BeginLayoutUpdate(this, true))
                        {
                            if (_activeChild != null)
                                WinFormsControlManager.GetAsControl(_activeChild).Visible = false;

                            _activeChild = value;

                            if (_activeChild != null)
                            {
                                var control = WinFormsControlManager.GetAsControl(_activeChild);
                                // Throws when the child cannot be turned into a Control.
                                if (control == null)
                                    throw new ArgumentException(_activeChild.GetType().Name + " is not Control type.");

                                if (!Controls.Contains(control))
                                    Controls.Add(control);

                                control.Visible = true;
                            }
                        }
                    }
                    finally
                    {
                        if (IsHandleCreated)
                            Win32Native.Resume(this, true);
                    }

                    // Raised after redraw resumes, and only when the active child actually
                    // changed.
                    ActiveChildChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Constructors

        public SwitchContentControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        #endregion

        #region ILayout

        public IList GetChildren() => (IList)_children;

        /// <summary>
        /// Reading ActiveChild here can trigger the default selection of the first child.
        /// </summary>
        public object GetChildLayoutInfo(object child) => child == ActiveChild;

        public void InsertChild(object child, object childLayoutInfo)
        {
            _children.Add(child);
            // Only a boolean true activates the child; any other layout info just appends it.
            if (Equals(childLayoutInfo, true))
                ActiveChild = child;
        }

        public bool RemoveChild(object child)
        {
            // The child leaves the list first, so the fallback below cannot pick it again:
            // removing the active B from [A, B] activates A, and removing the only child leaves
            // none active.
            if (!_children.Remove(child))
                return false;

            if (ActiveChild == child)
                ActiveChild = _children.FirstOrDefault();

            var control = WinFormsControlManager.GetAsControl(child);
            if (control != null && Controls.Contains(control))
                Controls.Remove(control);

            return true;
        }

        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();

        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);

        #endregion
    }
}
