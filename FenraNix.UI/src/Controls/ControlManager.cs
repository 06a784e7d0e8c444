using System;
using System.Collections;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// Platform operations on controls of any kind: identity, parents and children, focus and
    /// layout. The platforms override what their controls support.
    /// </summary>
    public abstract class ControlManager
    {
        /// <summary>
        /// Suspends the control's layout until the result is disposed.
        /// </summary>
        public static IDisposable BeginLayoutUpdate(object control, bool performLayout) => ControlHelpers.BeginLayoutUpdate(control, performLayout);

        /// <summary>
        /// The visual controller of the control: its own when it is an IControl, else one the
        /// platform makes for it.
        /// </summary>
        public IControlVisualController GetControlInfo(object control)
        {
            return control is IControl c ? c.VisualController : CreateControlInfo(control);
        }
        protected abstract IControlVisualController CreateControlInfo(object control);

        public virtual object GetAsPlatformControl(object control) => control is IControl c ? c.VisualController.Control : control;
        public virtual bool EndEditOnActiveControl(object control) => true;

        public virtual string GetId(object control) => null;
        public virtual object FindById(object control, string id) => null;

        public virtual IViewFocusState GetFocusState(object container) => null;
        public virtual void RestoreFocusState(object container, IViewFocusState focusState)
        {
        }

        public virtual object GetParent(object control) => null;
        /// <summary>
        /// Makes the control take all of its container (a workspace in its window or page).
        /// </summary>
        public virtual void SetFill(object control)
        {
        }
        public IList GetChildren(object control) => control is IContainerControl c ? c.GetChildren() : GetChildrenDefault(control);
        protected virtual IList GetChildrenDefault(object control) => Array.Empty<object>();
        public virtual object GetChildLayoutInfoDefault(object container, object child) => null;
        public virtual void InsertChildDefault(object container, object child, object childLayoutInfo)
        {
            throw new NotSupportedException();
        }
        public virtual bool RemoveChildDefault(object container, object child) => false;
        /// <summary>
        /// Through the container when it is an IContainerControl, else the platform default.
        /// </summary>
        public void InsertChild(object container, object child, object childLayoutInfo)
        {
            if (container is IContainerControl c)
                c.InsertChild(child, childLayoutInfo);
            else
                InsertChildDefault(container, child, childLayoutInfo);
        }
        public bool RemoveChild(object container, object child) => container is IContainerControl c ? c.RemoveChild(child) : RemoveChildDefault(container, child);
        public virtual bool TryInsert(object container, object child, int newIndex) => false;
        public virtual bool TryChangeChildIndex(object container, object child, int newIndex) => false;

        /// <summary>
        /// The control itself, or its platform control, when it implements T.
        /// </summary>
        public T GetControlInterface<T>(object control) where T : class
        {
            return control as T ?? GetAsPlatformControl(control) as T;
        }
        /// <summary>
        /// The first control implementing T in the tree under the control, the control included.
        /// </summary>
        public T FindByType<T>(object control) where T : class
        {
            if (control == null)
                return null;
            if (GetControlInterface<T>(control) is T found)
                return found;

            foreach (var child in GetChildren(control))
            {
                found = FindByType<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        public virtual bool SuspendLayout(object control)
        {
            if (!(control is IControlWithLayoutSuspend c))
                return false;

            c.SuspendLayout();
            return true;
        }
        public virtual bool ResumeLayout(object control, bool performLayout)
        {
            if (!(control is IControlWithLayoutSuspend c))
                return false;

            c.ResumeLayout(performLayout);
            return true;
        }
    }
}
