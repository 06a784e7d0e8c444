using System.Windows.Forms;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;
using Zalledor.UI.Forms.CommonDialogs;

namespace Zalledor.App.Windows.Dialogs
{
    /// <summary>
    /// Asks for one line of text: the main parameter is the text shown, the "title" parameter the
    /// caption; the text typed is the result, Cancel gives the null marker.
    /// </summary>
    [LegacyModeExport("TextD")]
    internal class TextDialog : ILegacyModeDialog
    {
        public bool Execute(LegacyModeParams prms)
        {
            prms.Params.TryGetValue("title", out var title);
            using (var form = new TextValueDialog { Text = title, Value = prms.MainParam })
            {
                // Cancel gives the null marker, which the callers take for no name.
                prms.Result = form.ShowDialog() == DialogResult.OK ? form.Value : AllarenBoxes.NullString;
                return true;
            }
        }
    }
}
