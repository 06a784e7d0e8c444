/*
 * Blazor component that hosts the forms application in the page. On first initialization it gets
 * the app context from the platform and registers with the page script through a .NET object
 * reference. Only after that does it start the context, and it does so once. Rendering draws the
 * toast container and every window from the window manager, hiding windows below the topmost
 * visible ordinary window. Script callbacks send resize, hotkey and back-button events back into
 * the context, and active-window changes push that window's hotkey set to the script.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Routing;
using FenraNix.UI.Platform;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Resources;
using FenraNix.UI.BlazorForms.Runtime;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Windows;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms;

public class BlazorFormsApp : ComponentBase, IDisposable
{
    internal static readonly RenderTemplate RenderTemplate = new RenderTemplate(typeof(BlazorFormsApp));

    private BlazorFormsAppContext AppContext { get; set; }
    private bool Started { get; set; }

    private BlazorToastContainer ToastContainer { get; } = new();

    internal string UserAgent { get; private set; }

    #region OnInitialized

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The guard limits the context and the event subscription to a single setup if
        // OnInitialized runs again; Dispose sets AppContext back to null.
        if (AppContext == null)
        {
            AppContext = BlazorFormsPlatform.Instance.InitializeAppContext();
            AppContext.App = this;
            AppContext.WindowManager.ActiveWindowChanged += OnActiveWindowChanged;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        
        // Registration is awaited before Start, so the user agent and script reference are set
        // before the startup action begins.
        await RegisterInJs();
        
        // Started ensures AppContext.Start is called at most once for this component.
        if (!Started)
        {
            Started = true;
            AppContext.Start();
        }
    }

    #endregion

    #region Render

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        DynamicRenderTreeBuilder dynamicBuilder = new DynamicRenderTreeBuilder(builder);
        RenderTemplate.Render(dynamicBuilder, Render);
    }
        
    private void Render(DynamicRenderTreeBuilder builder)
    {
        // Nothing is drawn once Dispose has cleared the context.
        if (AppContext == null)
            return;

        #region Toasts

        builder.AddWebControl(ToastContainer);

        #endregion

        #region Windows
            

        IList<IWindowHandle> windows = AppContext.WindowManager.Windows;
        // Scans from the end of the list for the last visible window that is neither a popup nor a
        // wait screen; windows before that index are hidden. Example: with [A, B, Popup] all
        // visible, the index is 1, so A gets d-none while B and the popup stay shown. If no window
        // qualifies, the index stays 0 and only invisible windows are hidden.
        int firstVisibleIndex = 0;
        for (var i = windows.Count - 1; i >= 0; i--)
        {
            var window = (BlazorWindow)((WindowContainer)windows[i]).Window;
            if (!window.IsVisible || window is BlazorPopupWindow || window is WaitScreen)
                continue;

            firstVisibleIndex = i;
            break;
        }

        builder.Foreach(windows, (x, i) =>
        {
            var window = (BlazorWindow)((WindowContainer)x).Window;
            RenderWindow(builder, window, !window.IsVisible || i < firstVisibleIndex);
        });
            
        #endregion
    }
    private void RenderWindow(DynamicRenderTreeBuilder builder, BlazorWindow window, bool hide)
    {
        // The wrapper div is keyed by the window object, and only its class changes between shown
        // and hidden, so a hidden window's content is still rendered.
        builder.OpenElementWithKey("div", window);
        {
            if (hide)
                builder.AddAttribute("class", "d-none");
            else
                builder.Skip();

            builder.AddWebControl(window);
        }
        builder.CloseElement();
    }

    #endregion

    #region Events

    internal void OnShowMessage(UIMessage message)
    {
        ToastContainer.ShowMessage(message);
    }
    /// <summary>
    /// Runs on window-manager events and returns early if the component has already been disposed.
    /// </summary>
    private void OnActiveWindowChanged(object sender, EventArgs e)
    {
        var appContext = AppContext;
        if (appContext == null)
            return;

        var window = appContext.WindowManager.ActiveWindow;
        // With no active window, the previous hotkey set is left in place.
        if (window != null)
            ReplaceActiveHotkeys((WindowContainer)window);

        StateHasChanged();
    }

    #endregion
    internal void ReplaceActiveHotkeys(WindowContainer windowContainer)
    {
        // A null anywhere along the chain yields null hotkeys, which ReplaceHotkeys treats as an
        // empty set.
        var hotkeys = ((BlazorFormsDynamicViewSection)windowContainer?.Manager?.Root)?.Hotkeys;
        ReplaceHotkeys(hotkeys);
    }

    #region Methods

    internal void RefreshWindows()
    {
        StateHasChanged();
    }

    #endregion

    #region JS

    [Inject]
    internal IJSRuntime JsRuntime { get; set; }
    [Inject]
    internal IServiceProvider ServiceProvider { get; set; }

    private DotNetObjectReference<BlazorFormsAppJs> _scriptObjectRef;

    private async ValueTask RegisterInJs()
    {
        // The wrapper object, not the component, is exposed to script, so only the wrapper's
        // JSInvokable methods can be called from the page.
        _scriptObjectRef = DotNetObjectReference.Create(new BlazorFormsAppJs(this));

        var userAgent = await JsRuntime.InvokeAsync<string>("FenraNix.AppContext.register", _scriptObjectRef);
        UserAgent = userAgent;

        // Hotkeys set before registration were stored but not sent, because _scriptObjectRef was
        // still null; they are pushed now.
        if (_hotkeys.Count > 0)
            ReplaceHotkeysCore();
    }
    private void UnregisterFromJs()
    {
        // The unregister call is started without awaiting, and the reference is released straight
        // after.
        JsRuntime.InvokeVoidAsync("FenraNix.AppContext.unregister");
        _scriptObjectRef.Dispose();
        _scriptObjectRef = null;
    }

    /// <summary>
    /// The last hotkey list sent, or waiting to be sent, to the script, kept sorted so it can be
    /// compared element by element.
    /// </summary>
    private IList<UIKey> _hotkeys = Array.Empty<UIKey>();
    internal void ReplaceHotkeys(ISet<UIKey> hotkeys)
    {
        // Returns when both the new set and the current list are empty. A null or empty set
        // against a non-empty current list becomes an empty array that clears the script's list.
        if ((hotkeys == null || hotkeys.Count == 0) && _hotkeys.Count == 0)
            return;

        // Sorting makes the comparison independent of set order: a new set {B, A} against a stored
        // [A, B] matches and nothing is sent.
        var orderedHotKeys = hotkeys?.OrderBy(x => x).ToArray() ?? Array.Empty<UIKey>();
        if (CollectionHelper.SequenceEqual(_hotkeys, orderedHotKeys))
            return;

        _hotkeys = orderedHotKeys;

        if (_scriptObjectRef == null)
            return;
            
        ReplaceHotkeysCore();
    }
    internal void ReplaceHotkeysCore()
    {
        // Each key is converted to its code string before being passed to the script.
        var keyNames = _hotkeys.Select(UIKeyHelper.ToCode).ToArray();
        JsRuntime.InvokeVoidAsync("FenraNix.Hotkeys.replaceItems", keyNames);
    }

    private class BlazorFormsAppJs
    {
        private readonly BlazorFormsApp _app;

        public BlazorFormsAppJs(BlazorFormsApp app)
        {
            _app = app;
        }

        [JSInvokable]
        public void OnWindowSizeChanged(int width, int height)
        {
            // Called from script on resize; the browser window stores the size and notifies
            // responsive controls.
            _app.AppContext.BrowserWindow.OnSizeChanged(width, height);
        }
        [JSInvokable]
        public void OnHotkey(string hotkey, string activeElementId)
        {
            // Key names that cannot be parsed are ignored silently; parsed keys that nothing
            // handles are reported on the browser console.
            var key = UIKeyHelper.Parse(hotkey);
            if (key == null)
                return;

            if (!_app.ProcessHotkey(key.Value, activeElementId))
                _app.JsRuntime.InvokeVoidAsync("console.log", $"Command associated with '{hotkey}' is unavailable.");
        }
        [JSInvokable]
        public Task<bool> OnBackButtonAsync()
        {
            return _app.ProcessBackButtonAsync();
        }
    }

    /// <summary>
    /// Tries three scopes in order and stops at the first one that handles the key. First the
    /// focused control and its ancestors, where a control must both list the key and accept it.
    /// Then the section holding the focus and its parent sections. Then every section under the
    /// root. With no element id, or an id that is not found, the search starts at the root section
    /// and its content.
    /// </summary>
    private bool ProcessHotkey(UIKey hotkey, string activeElementId)
    {
        var window = AppContext.WindowManager.ActiveWindow;
        if (window == null)
            return false;

        var manager = ((WindowContainer)window).Manager;
        if (manager == null)
            return false;

        var sectionPair = string.IsNullOrEmpty(activeElementId)
            ? null
            : manager.GetSectionWithControl(activeElementId);

        sectionPair ??= (manager.Root, manager.Root.Content);

        var control = BlazorFormsControlManager.GetAsControl(sectionPair.Value.control);
        while (control != null)
        {
            if (control.GetHotkeys().Contains(hotkey) && control.ProcessHotkey(hotkey))
                return true;

            control = control.Parent;
        }

        var section = sectionPair.Value.section;
        while (section != null)
        {
            if (section.BeginExecuteShortcut(hotkey))
                return true;

            section = section.Parent;
        }

        foreach (var item in manager.Root.Recursive(x => x.Sections))
        {
            if (item.BeginExecuteShortcut(hotkey))
                return true;
        }

        return false;
    }
    private async Task<bool> ProcessBackButtonAsync()
    {
        var window = AppContext.WindowManager.ActiveWindow;
        // With more than one window, the back button cancels the active window's root section and
        // returns true. On the last window it shows an information message and returns false.
        if (window != null && AppContext.WindowManager.Windows.Count > 1)
        {
            var manager = ((WindowContainer)window).Manager;
            await manager.ExecuteCancelCoreAsync(manager.Root);
            return true;
        }

        await AppContext.ShowMessageAsync(null, UIMessage.Create(UIMessageType.Information, Strings.PressBackAgainToExit));
        return false;
    }

    #endregion

    public void Dispose()
    {
        // Clearing AppContext makes a second Dispose do nothing, and later active-window events
        // and renders return early. Script unregistration runs only if a script reference was
        // created.
        if (AppContext != null)
        {
            AppContext.Dispose();
            AppContext = null;

            if (_scriptObjectRef != null)
                UnregisterFromJs();
        }
    }
}
