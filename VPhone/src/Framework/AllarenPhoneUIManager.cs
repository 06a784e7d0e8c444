/*
 * Shows a message box over the active form, picks the icon from the button set, and uses the
 * product name as the caption when the given one is empty.
 */
using System.Windows.Forms;
using VPhone.Framework;
using FenraNix.UI;

namespace VPhone.Framework
{
    public static class AllarenPhoneUIManager
    {
        public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons)
        {
            // These bits carry a default-button choice packed into buttons. For example, YesNo |
            // 256 gives Button2 as the default and plain YesNo as the buttons.
            var mask = 256 | 512 | 768;

            var defaultButton = (MessageBoxDefaultButton)((int)buttons & mask);
            buttons = (MessageBoxButtons)((int)buttons & ~mask);

            var icon = MessageBoxIcon.None;
            if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
                icon = MessageBoxIcon.Question;
            else if (buttons == 0 || buttons == MessageBoxButtons.OKCancel)
                icon = MessageBoxIcon.Asterisk;
            else if (buttons == MessageBoxButtons.RetryCancel || buttons == MessageBoxButtons.AbortRetryIgnore)
                icon = MessageBoxIcon.Exclamation;

            return MessageBox.Show(Form.ActiveForm, text, AllarenDataHelper.FirstNotNullOrEmpty(caption, ApplicationInfo.ProductName), buttons, icon, defaultButton);
        }
    }
}
