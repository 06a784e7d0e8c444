/*
 * Base for controls that draw into a Blazor render tree through an attached component and that can
 * batch their state changes. Property setters go through SetValue, which stores the value and
 * calls StateHasChanged. Between BeginUpdate and EndUpdate, that call only records a pending
 * update and deferred actions queue up; the outermost EndUpdate runs the queue and then requests a
 * single re-render. JavaScript calls posted before a component is attached are kept and run once
 * the control loads. RefreshAsync hands out a task that completes when OnAfterFullRenderInternal
 * reports a finished render or the component is disposed.
 */
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Runtime;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Controls
{
    public abstract partial class WebControl : IControlWithBatchUpdate, IControlWithSectionController
    {
        /// <summary>
        /// BuildRenderTree wraps the raw Blazor builder and calls this for each render.
        /// </summary>
        protected abstract void Render(DynamicRenderTreeBuilder builder);

        private string _id;
        public string Id { get => _id; set => SetValue(ref _id, value); }

        private string _name;
        public string Name { get => _name; set => SetValue(ref _name, value); }
        /// <summary>
        /// Null until SetComponentInternal attaches one and again after disposal; re-render
        /// requests and JS calls go through it.
        /// </summary>
        internal WebControlComponent Component { get; private set; }
        public WebControl Parent { get; private set; }
        public bool IsLoaded { get; private set; }

        private bool _isVisible = true;
        /// <summary>
        /// A visibility change runs OnIsVisibleChanged before the re-render request.
        /// </summary>
        public bool IsVisible { get => _isVisible; set => SetValue(ref _isVisible, value, OnIsVisibleChanged); }
        private bool _isEnabled = true;
        public bool IsEnabled { get => _isEnabled; set => SetValue(ref _isEnabled, value); }

        /// <summary>
        /// Overridable defaults; a tab page, for example, reports its content visible only while it
        /// is the active page.
        /// </summary>
        internal virtual bool IsContentVisible => true;
        internal virtual bool IsActive => true;

        private ClassAttributeValue _class;
        public ClassAttributeValue Class { get => _class; set => SetValue(ref _class, value); }

        private StyleAttributeValue _style;
        public StyleAttributeValue Style { get => _style; set => SetValue(ref _style, value); }

        public WebControlInfo VisualController { get; protected set; }
        /// <summary>
        /// Detaching happens before Section changes because BrowserWindow is read through Section:
        /// a responsive control leaves the old window's size notifications, Section is swapped, and
        /// then it joins the new one.
        /// </summary>
        ISectionController IControlWithSectionController.SectionController
        {
            get => Section;
            set
            {
                if (Section != value)
                {
                    if (Section != null)
                    {
                        if (this is IResponsiveWebControl rc)
                            BrowserWindow.UnregisterSizeChanged(rc);
                        OnSectionControllerDetached();
                    }
                    Section = value;
                    if (Section != null)
                    {
                        if (this is IResponsiveWebControl rc)
                            BrowserWindow.RegisterSizeChanged(rc);
                        OnSectionControllerAttach();
                    }
                }
            }
        }
        protected ISectionController Section { get; private set; }
        /// <summary>
        /// Null whenever no section is attached; otherwise the cast requires the section's
        /// AppContext to be a BlazorFormsAppContext.
        /// </summary>
        internal BlazorFormsAppContext AppContext => (BlazorFormsAppContext)Section?.AppContext;
        protected BlazorBrowserWindow BrowserWindow => AppContext?.BrowserWindow;
        IControlVisualController IControl.VisualController => VisualController;

        /// <summary>
        /// _pendingRender marks a refresh that is waiting for a render, and _renderCompletionSource
        /// holds the task RefreshAsync returns until that render finishes.
        /// </summary>
        private bool _pendingRender;
        private TaskCompletionSource<object> _renderCompletionSource;

        protected WebControl()
        {
            VisualController = new WebControlInfo(this);
        }

        #region Methods

        #region Render

        internal void BuildRenderTree(RenderTreeBuilder builder)
        {
            Render(new DynamicRenderTreeBuilder(builder));
        }
        internal async Task OnAfterRenderAsyncInternal(bool firstRender)
        {
            await OnAfterRenderAsync(firstRender);
        }

        protected virtual Task OnAfterRenderAsync(bool firstRender)
        {
            return Task.CompletedTask;
        }
        protected virtual void RenderAttributes(DynamicRenderTreeBuilder builder)
        {
            GetAttributes().Render(builder);
        }
        /// <summary>
        /// A new object is built on each call from Class and Style, and ResolveAttributes then adds
        /// control-specific entries.
        /// </summary>
        protected BlazorWebControlAttributes GetAttributes()
        {
            var attributes = new BlazorWebControlAttributes
            {
                Class = Class,
                Style = Style,
            };

            ResolveAttributes(attributes);
            return attributes;
        }

        #endregion
        #region Events

        internal async Task OnLoadedInternalAsync()
        {
            // Loading twice with no disposal in between throws; disposal resets IsLoaded.
            if (IsLoaded)
                throw new InvalidOperationException();

            IsLoaded = true;
            await OnLoadedAsync();

            // Scripts posted while no component was attached run after OnLoadedAsync completes.
            InvokePendingScripts();
        }
        protected virtual Task OnLoadedAsync()
        {
            return Task.CompletedTask;
        }

        #endregion
        #region Actions

        public Task RefreshAsync()
        {
            // An unloaded control has nothing to render, so its task completes at once.
            if (!IsLoaded)
                return Task.CompletedTask;

            _pendingRender = true;
            StateHasChanged();

            // If OnAfterFullRenderInternal already ran during StateHasChanged, the flag is clear
            // and no task is needed; otherwise one completion source is shared by every caller
            // until the next full render.
            if (_pendingRender && _renderCompletionSource == null)
                _renderCompletionSource = new TaskCompletionSource<object>();

            return _renderCompletionSource?.Task ?? Task.CompletedTask;
        }

        #endregion
        #region Hotkeys

        protected internal virtual IList<UIKey> GetHotkeys() => Array.Empty<UIKey>();
        protected internal virtual bool ProcessHotkey(UIKey hotkey) => false;

        #endregion

        #region Render API

        /// <summary>
        /// These wrappers need an attached component, since Component is null before attachment and
        /// after disposal.
        /// </summary>
        protected Task InvokeAsync(Action action)
        {
            return Component.InvokeAsyncInternal(action);
        }
        protected Task InvokeAsync(Func<Task> action)
        {
            return Component.InvokeAsyncInternal(action);
        }

        protected ValueTask<TValue> InvokeJsAsync<TValue>(string identifier, params object[] args)
        {
            return Component.InvokeJsAsync<TValue>(identifier, args);

        }
        protected ValueTask InvokeJsVoidAsync(string identifier, params object[] args)
        {
            return Component.InvokeJsVoidAsync(identifier, args);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Fire-and-forget: without a component the call is queued for InvokePendingScripts, and
        /// with one it is started without being awaited and any exception thrown at call time is
        /// swallowed.
        /// </summary>
        protected void PostInvokeJs(string identifier, params object[] args)
        {
            var component = Component;
            if (component == null)
            {
                _pendingScripts ??= new List<(string Identifier, object[] Args)>();
                _pendingScripts.Add((identifier, args));
                return;
            }

            try { component.InvokeJsAsync<object>(identifier, args); }
            catch { }
        }
        private void InvokePendingScripts()
        {
            var component = Component;
            if (component == null)
                return;

            if (_pendingScripts?.Count > 0)
            {
                // The list is detached before the loop so that scripts posted during it start a
                // new list instead of changing the one being enumerated.
                var list = _pendingScripts;
                _pendingScripts = null;

                foreach (var (identifier, args) in list)
                    component.InvokeJsAsync<object>(identifier, args);
            }
        }

        protected internal void RequestFocus()
        {
            // Focuses and scrolls to this control's own element id.
            RequestGoTo(Id, Id);
        }
        /// <summary>
        /// Focuses the element and scrolls it into view.
        /// </summary>
        protected internal void RequestGoTo(string elementId) => RequestGoTo(elementId, elementId);
        protected internal void RequestGoTo(string focusElementId, string scrollToViewElementId)
        {
            // Posts when at least one id is non-empty; the other may be null or empty.
            if (!string.IsNullOrEmpty(focusElementId) ||
                !string.IsNullOrEmpty(scrollToViewElementId))
                PostInvokeJs("FenraNix.Utils.goTo", focusElementId, scrollToViewElementId);
        }

        #endregion
        #region RenderState

        /// <summary>
        /// Sets a field to the specified value. If the value changes, it will trigger UI re-render and also
        /// process <paramref name="eventHandler"/> event.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, EventHandler eventHandler = null)
        {
            // Uses EqualityComparer<T>.Default, so an equal string or struct changes nothing; the
            // handler runs after the store and before the re-render request, and the return value
            // tells setters such as the tab page properties whether to do more.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                eventHandler?.Invoke(this, EventArgs.Empty);
                StateHasChanged();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same steps for parameterless callbacks such as OnIsVisibleChanged.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, Action eventHandler)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                eventHandler?.Invoke();
                StateHasChanged();
                return true;
            }

            return false;
        }

        protected internal void StateHasChanged()
        {
            // Inside a batch the request is only recorded, and the outermost EndUpdate replays it
            // once.
            if (_suspendUpdateCount > 0)
                _pendingStateUpdate = true;
            else
                StateHasChangedCore();
        }
        protected virtual void StateHasChangedCore()
        {
            // Does nothing without a component, so changes made before attachment show up in the
            // first render.
            Component?.RaiseStateHasChanged();
        }

        #endregion
        #region Child

        protected string GetChildId(string childId)
        {
            // Id "grid" with child "row" gives "grid-row"; if either one is null or empty, the
            // child id is returned unchanged.
            return string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(childId) ? childId : Id + "-" + childId;
        }

        #endregion

        #region Rendering

        internal void OnAfterFullRenderInternal()
        {
            // Runs after a full render and on disposal; it releases RefreshAsync waiters and
            // clears the source so the next refresh gets a fresh task.
            _pendingRender = false;
            var css = _renderCompletionSource;
            if (css != null)
            {
                _renderCompletionSource = null;
                css.SetResult(new object());
            }
        }

        #endregion
        #region BatchUpdate

        /// <summary>
        /// Nesting depth of BeginUpdate calls; deferred actions and the pending-update flag wait
        /// until it returns to zero.
        /// </summary>
        private int _suspendUpdateCount;
        private List<Action> _pendingActions;
        private bool _pendingStateUpdate;

        public virtual void BeginUpdate()
        {
            _suspendUpdateCount++;
        }
        public void EndUpdate()
        {
            EndUpdate(true);
        }
        public virtual void EndUpdate(bool performUpdate)
        {
            // Pending actions run while the count is still 1, so any StateHasChanged they cause is
            // folded into the single update below; for example, Begin, Begin, set, End leaves the
            // count at 1 with no render, and the final End runs the actions and renders once.
            if (_suspendUpdateCount == 1 && _pendingActions != null)
            {
                var list = _pendingActions;
                _pendingActions = null;

                for (int i = 0; i < list.Count; i++)
                    list[i]();
            }

            if (--_suspendUpdateCount == 0 && _pendingStateUpdate)
            {
                _pendingStateUpdate = false;
                // With performUpdate false the recorded change is discarded, not carried forward.
                if (performUpdate)
                    StateHasChanged();
            }
        }
        protected void ExecuteWhenNotUpdating(Action action)
        {
            // A delegate already queued is not added again; delegate equality treats the same
            // method on the same target as one entry.
            if (_suspendUpdateCount == 0)
                action();
            else if (_pendingActions == null)
                _pendingActions = new List<Action> { action };
            else if (!_pendingActions.Contains(action))
                _pendingActions.Add(action);
        }

        #endregion

        #region Events

        protected virtual void OnIsVisibleChanged()
        {
            // TabbedControl.Page overrides this to pick an active page and re-render its owner.
            VisualController.OnVisibleChanged();
        }
        protected virtual ValueTask OnComponentDisposedAsync()
        {
            return default;
        }

        protected virtual void OnSectionControllerAttach()
        { }
        protected virtual void OnSectionControllerDetached()
        { }

        #endregion
        #region Internal

        internal void SetParentInternal(WebControl parent)
        {
            Parent = parent;
        }
        internal void SetComponentInternal(WebControlComponent component)
        {
            Component = component;
        }
        internal async ValueTask OnComponentDisposedAsyncInternal()
        {
            // Subclass cleanup runs first; then the control detaches, resets IsLoaded so a later
            // load is allowed, and releases RefreshAsync waiters so they do not hang.
            await OnComponentDisposedAsync();

            Component = null;
            IsLoaded = false;
            OnAfterFullRenderInternal();
        }

        /// <summary>
        /// JS calls posted while no component exists, kept in posting order; null when nothing is
        /// queued.
        /// </summary>
        private List<(string Identifier, object[] Args)> _pendingScripts;

        #endregion

        #endregion
    }
}
