using FenraNix.UI.Services;
using Microsoft.JSInterop;

namespace FenraNix.UI.BlazorForms.Services
{
    /// <summary>
    /// Writes to the clipboard of the browser of the current circuit.
    /// </summary>
    internal class ClipboardService : IClipboardService
    {
        public void SetText(string text)
        {
            var context = UIAppContext.Current as BlazorFormsAppContext;
            context?.App?.JsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text ?? string.Empty);
        }
    }
}
