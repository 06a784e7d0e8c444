/*
 * Declares a single operation that takes a text, for a clipboard service to implement.
 */
namespace FenraNix.UI.Services
{
    public interface IClipboardService
    {
        void SetText(string text);
    }
}
