/*
 * Hosts one WebControl in Blazor's component tree. SetControlInternal links the control and the
 * component both ways and asks for a render, and BuildRenderTree hands rendering to the control.
 * After each render, a control that is not yet loaded is loaded first, then gets its after-render
 * callbacks. The component also passes dispatcher and JS interop calls through for the control. On
 * disposal it tells the control only if the control still points at this component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// The Blazor component that renders one web control; DynamicRenderTreeBuilder.AddWebControl
    /// creates one per control, keyed by the control.
    /// </summary>
    public class WebControlComponent : ComponentBase, IAsyncDisposable
    {
        [Inject]
        internal IJSRuntime JsRuntime { get; set; }

        internal WebControl Control { get; private set; }

        internal void SetControlInternal(WebControl control)
        {
            if (Control == control)
                return;

            // The old control is unlinked only while it is still bound here, so a control that has
            // already moved to another component keeps that link.
            if (Control?.Component == this)
                Control.SetComponentInternal(null);

            Control = control;
            control?.SetComponentInternal(this);
            RaiseStateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            Control?.BuildRenderTree(builder);
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // A local copy keeps the same control across the awaits even if SetControlInternal
            // swaps it meanwhile.
            var control = Control;
            if (control == null)
                return;

            if (!control.IsLoaded)
                await control.OnLoadedInternalAsync();
            await control.OnAfterRenderAsyncInternal(firstRender);
            control.OnAfterFullRenderInternal();
        }

        internal void RaiseStateHasChanged()
        {
            // The task is discarded. InvokeAsync runs StateHasChanged on the renderer's
            // dispatcher, so this can be called from any thread.
            _ = InvokeAsync(StateHasChanged);
        }
        internal Task InvokeAsyncInternal(Action action) => InvokeAsync(action);
        internal Task InvokeAsyncInternal(Func<Task> action) => InvokeAsync(action);
        internal ValueTask<TValue> InvokeJsAsync<TValue>(string identifier, params object[] args) => JsRuntime.InvokeAsync<TValue>(identifier, args);
        internal ValueTask InvokeJsVoidAsync(string identifier, params object[] args) => JsRuntime.InvokeVoidAsync(identifier, args);

        public async ValueTask DisposeAsync()
        {
            var control = Control;
            // Same ownership check as in SetControlInternal, so a control rebound elsewhere is not
            // told of this disposal.
            if (control != null && control.Component == this)
                await control.OnComponentDisposedAsyncInternal();
        }
    }
}
