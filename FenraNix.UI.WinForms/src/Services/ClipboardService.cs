/*
 * Forwards clipboard text writes to the Windows Forms Clipboard class.
 */
using FenraNix.UI.Services;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Services
{
  internal class ClipboardService : IClipboardService
  {
    public void SetText(string text) => Clipboard.SetText(text);
  }
}
