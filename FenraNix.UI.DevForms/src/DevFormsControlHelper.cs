/*
 * Adds select-all-on-focus to text editors. Registering hooks the inner mask box's Enter event,
 * and the shared handler selects the text at once and again about 100 and 200 ms later, stopping
 * as soon as the text differs from what it was on entry. Register and unregister should be paired
 * per editor, since both use the same static handler.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.DevForms.Controls.Charts;
using FenraNix.UI.DevForms.Controls.Editors;
using FenraNix.UI.DevForms.Controls.Lists;

namespace FenraNix.UI.DevForms
{
    static class DevFormsControlHelper
    {
        public static void RegisterSelectAllOnFocus(this TextEdit edit)
        {
            edit.MaskBox.Enter += MaskBox_Enter;
        }
        public static void UnregisterSelectAllOnFocus(this TextEdit edit)
        {
            edit.MaskBox.Enter -= MaskBox_Enter;
        }
        /// <summary>
        /// The handler is async void because it is an event handler. Comparing against the text
        /// captured on entry stops the retries once the user has typed, so new input is not
        /// reselected.
        /// </summary>
        private static async void MaskBox_Enter(object sender, EventArgs e)
        {
            var maskBox = (TextBoxMaskBox)sender;
            maskBox.MaskBoxSelectAll();

            var text = maskBox.MaskBoxText;
            try
            {
                await Task.Delay(100);
                if (text != maskBox.MaskBoxText)
                    return;
                F();

                await Task.Delay(100);
                if (text != maskBox.MaskBoxText)
                    return;
                // Because of async void, an exception here would otherwise be rethrown on the UI
                // context, so any failure from the delays or the selection just ends the retries.
                F();
            }
            catch
            {
            }

            void F()
            {
                // The editor can be disposed while a delay is pending, so each retry checks this
                // first.
                if (!maskBox.IsDisposed)
                    maskBox.MaskBoxSelectAll();
            }
        }
    }
}
