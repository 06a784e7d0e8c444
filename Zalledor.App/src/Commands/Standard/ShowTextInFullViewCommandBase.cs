/*
 * Exported command base that shows text from GetText in the main window's full view. Plain text
 * and RTF go into a borderless read-only RichTextBox, and HTML into a WebBrowser. The browser
 * cancels every navigation and passes the URL on as a link command instead. Both controls fill the
 * area they are placed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using FenraNix.UI;
using ELMEVEX.UI.Forms.Helpers;

namespace Zalledor.App.Commands.Standard
{
    [AllarenAppCommandExport]
    abstract class ShowTextInFullViewCommandBase : AllarenAppCommand
    {
        protected enum TextType
        {
            Text,
            Rtf,
            Html
        }



        public sealed override void Execute()
        {
            var text = GetText(out var textType);
            Control control;

            // Any TextType value outside the three cases throws NotSupportedException before any
            // control is shown.
            switch (textType)
            {
                // Plain text uses the same RichTextBox as RTF but is assigned through Text, so RTF
                // markup in it is shown literally.
                case TextType.Text: control = GetRtfControl(text, false); break;
                case TextType.Rtf: control = GetRtfControl(text, true); break;
                case TextType.Html: control = GetHtmlControl(text); break;

                default: throw new NotSupportedException();
            }

            control.Dock = DockStyle.Fill;

            MainWindow?.ShowApplicationButtonContent(control);
        }

        private Control GetRtfControl(string content, bool isRtf)
        {
            var textBox = new RichTextBox
            {
                BorderStyle = BorderStyle.None,
                ReadOnly = true,
                BackColor = Color.WhiteSmoke
            };
            if (isRtf)
                textBox.Rtf = content;
            else
                textBox.Text = content;

            // Selecting everything and setting the selection background to the control's own
            // colour paints the whole text WhiteSmoke. Select(0, 0) then clears the selection and
            // leaves the caret at the start.
            textBox.SelectAll();
            textBox.SelectionBackColor = Color.WhiteSmoke;
            textBox.Select(0, 0);
            textBox.TabStop = false;
            // Sets a 20-pixel inner margin around the text.
            TextBoxHelper.SetInnerMargins(textBox, 20);

            return textBox;
        }
        private Control GetHtmlControl(string content)
        {
            var browser = new WebBrowser
            {
                AllowNavigation = true,
                AllowWebBrowserDrop = false,
                DocumentText = content
            };
            // Every navigation is cancelled, so clicking a link never leaves the shown document;
            // the URL is handed to UIManager as a link command that runs asynchronously.
            browser.Navigating += (s, e) =>
            {
                e.Cancel = true;
                UIManager.ExecuteAsync(this, UICommand.Link(e.Url.ToString()));
            };

            return browser;
        }

        protected abstract string GetText(out TextType textType);
    }
}
