/*
 * Base of the controls that hold children. The Children list reports inserts and removes, which
 * set or clear each child's parent and then either request a render or mark one as pending.
 * SuspendLayout and ResumeLayout nest through a counter, so changes made while suspended become at
 * most one StateHasChanged when the outermost resume runs. BeginLayoutUpdate wraps the suspend in
 * an IDisposable for use in using blocks.
 */
using System.Collections;
using FenraNix.Collections.ObjectModel;

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// A web control with child controls. Children may hold abstract controls; each is resolved to
    /// its web control, which gets this control as parent.
    /// </summary>
    public abstract class ContainerControl : WebControl, IContainerControl, IControlWithLayoutSuspend
    {
        private int _layoutSuspendCount;
        private bool _pendingLayout;

        protected ListCollection<object> Children { get; }

        protected ContainerControl()
        {
            Children = new ChildCollection(this);
        }

        #region Children

        protected virtual void OnChildInserted(object item)
        {
            // A null child sets no parent but still counts as a layout change.
            GetChildControl(item)?.SetParentInternal(this);
            OnLayoutChanged();
        }
        protected virtual void OnChildRemoved(object item)
        {
            var control = GetChildControl(item);
            // The parent is cleared only when it is still this control, so a child that already
            // moved to another container keeps its new parent.
            if (control?.Parent == this)
                control.SetParentInternal(null);
            OnLayoutChanged();
        }

        protected static WebControl GetChildControl(object child)
        {
            // A null child returns null without asking the manager.
            return child == null ? null : BlazorFormsControlManager.GetAsControl(child);
        }
        protected static void RenderChild(DynamicRenderTreeBuilder builder, WebControl child)
        {
            builder.AddWebControl(child);
        }

        public virtual IList GetChildren() => Children;
        public virtual object GetChildLayoutInfo(object child) => null;
        public virtual void InsertChild(object child, object childLayoutInfo) => Children.Add(child);
        public virtual bool RemoveChild(object child) => Children.Remove(child);

        #endregion
        #region Layout

        public void SuspendLayout()
        {
            _layoutSuspendCount++;
        }
        public void ResumeLayout(bool performLayout = true)
        {
            // Suspending twice and then changing a child marks a render as pending; the first
            // resume leaves the count at 1 and does nothing, and the second clears the flag and
            // renders only if performLayout is true. With false, the pending change is dropped
            // without a render.
            if (--_layoutSuspendCount == 0 && _pendingLayout)
            {
                _pendingLayout = false;
                if (performLayout)
                    StateHasChanged();
            }
        }
        /// <summary>
        /// Suspends the layout until the result is disposed; it then resumes it (rendering a
        /// change made meanwhile when performLayout).
        /// </summary>
        protected IDisposable BeginLayoutUpdate(bool performLayout = false)
        {
            SuspendLayout();
            return new LayoutUpdate(this, performLayout);
        }
        private void OnLayoutChanged()
        {
            // While suspended, a change is only recorded, to be handled by the last ResumeLayout.
            if (_layoutSuspendCount > 0)
                _pendingLayout = true;
            else
                StateHasChanged();
        }

        #endregion

        private sealed class LayoutUpdate : IDisposable
        {
            /// <summary>
            /// The owner is cleared on Dispose, so a second Dispose does not resume again and
            /// unbalance the suspend count.
            /// </summary>
            private ContainerControl _owner;
            private readonly bool _performLayout;

            public LayoutUpdate(ContainerControl owner, bool performLayout)
            {
                _owner = owner;
                _performLayout = performLayout;
            }

            public void Dispose()
            {
                _owner?.ResumeLayout(_performLayout);
                _owner = null;
            }
        }

        private sealed class ChildCollection : ListCollection<object>
        {
            private readonly ContainerControl _owner;

            public ChildCollection(ContainerControl owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The index is ignored; only the item is passed on to the owner.
            /// </summary>
            protected override void OnItemInserted(int index, object item) => _owner.OnChildInserted(item);
            protected override void OnItemRemoved(int index, object item) => _owner.OnChildRemoved(item);
        }
    }

    /// <summary>
    /// Base of the layouts: a container rendering its children in one element.
    /// </summary>
    public abstract class LayoutControlBase : ContainerControl
    {
    }
}
