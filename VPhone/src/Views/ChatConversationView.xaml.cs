/*
 * Hosts the chat conversation panel: web-browser link clicks go to the view model's
 * NavigateCommand, and files can be attached from the clipboard or a disk dialog. Clipboard files
 * are found by GetFilesFromClipboard, either from an image saved as a temporary PNG or from the
 * application's file list. SendAttachments then shows a confirmation dialog and appends the
 * resulting links to the message box. Attachments are only offered when the chat attachment
 * settings carry a chat id and an API key.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using VPhone.Controls;
using VPhone.Framework;
using VPhone.Framework.IO;
using VPhone.ViewModels;
using VPhone.ViewModels.Files;
using Clipboard = System.Windows.Forms.Clipboard;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;

namespace VPhone.Views
{
    public partial class ChatConversationView : UserControl
    {
        /// <summary>
        /// Set once the browser's script-error dialogs have been silenced, so the reflection runs
        /// only on the first navigation that finds the field.
        /// </summary>
        private bool _javascriptErrorsIngored;

        #region Constructor

        public ChatConversationView()
        {
            InitializeComponent();
            // When the settings deconstruct and either the chat id is null or the API key is
            // empty, the attachment button and the text-format toggle are hidden. Paste_Executed
            // checks the button's visibility, so hiding it also turns off pasting files as
            // attachments.
            if (ApplicationInfo.ChatAttachmentsSettings is var (chatId, url, apiKey, _) && (chatId == null || string.IsNullOrEmpty(apiKey)))
            {
                B_Attachment.Visibility = Visibility.Collapsed;
                TIB_TextFormat.Visibility = Visibility.Collapsed;
            }
            TB_Message.SpellCheck.IsEnabled = true;
        }

        #endregion

        #region Event handlers

        private void WB_Messages_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (!_javascriptErrorsIngored)
            {
                // WPF's WebBrowser exposes no script-error switch, so the private ActiveX browser
                // field is read by reflection and its Silent property is set to true. If the field
                // is missing, the flag stays false and the lookup is tried again on the next
                // navigation.
                var field = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    var axIWebBrowser2 = field.GetValue(WB_Messages);
                    axIWebBrowser2?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, axIWebBrowser2, new object[] { true });
                    _javascriptErrorsIngored = true;
                }
            }

            // A navigation with no URI is allowed to go ahead. Every other navigation is cancelled
            // here, so the browser never leaves its content. The link is handed to the view model
            // instead, and it is dropped when there is no view model or the command refuses it.
            if (e.Uri == null)
                return;

            e.Cancel = true;
            if (!(DataContext is ChatConversationViewModel vm))
                return;
            if (!vm.NavigateCommand.CanExecute(e.Uri))
                return;

            vm.NavigateCommand.Execute(e.Uri);
        }
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            TB_Message.Focus();
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command != ApplicationCommands.Paste)
                return;

            // Clipboard files are only taken when the attachment button is showing. Otherwise, or
            // when the clipboard holds no files, the event stays unhandled and falls through to a
            // plain text paste.
            if (B_Attachment.IsVisible)
            {
                var files = GetFilesFromClipboard();
                if (files.Length > 0)
                {
                    e.Handled = true;
                    SendAttachments(files.ToArray());
                }
            }

            if (!e.Handled)
                TB_Message.Paste();
        }
        private void B_Attachment_OnClick(object sender, RoutedEventArgs e)
        {
            var files = GetFilesFromClipboard();

            // When the clipboard holds files, a two-item menu offers either sending those files or
            // picking one from disk. With an empty clipboard the disk dialog opens straight away.
            if (files.Length > 0)
            {
                var context = new System.Windows.Controls.ContextMenu();
                context.Items.Add(new MenuItem { Header = "Ze schowka", Command = new Microsoft.Expression.Interactivity.Core.ActionCommand(() => SendAttachments(files)) });
                context.Items.Add(new MenuItem
                {
                    Header = "Z dysku",
                    Command = new Microsoft.Expression.Interactivity.Core.ActionCommand(() =>
                    {
                        var localFile = AllarenFilesUIManager.ShowSelectLocalFileDialog();
                        if (!string.IsNullOrEmpty(localFile))
                            SendAttachments(new[] {localFile});
                    })
                });
            
                context.PlacementTarget = sender as Button;
                context.IsOpen = true;
            }
            else
            {
                var attFile = AllarenFilesUIManager.ShowSelectLocalFileDialog();
                if (!string.IsNullOrEmpty(attFile))
                    SendAttachments(new[] { attFile });
            }
        }

        #endregion

        #region Attachments

        private string[] GetFilesFromClipboard()
        {
            List<string> files = new List<string>();

            // An image on the clipboard takes priority over a file list. It is written to a new
            // temporary .png file, and the bitmap is disposed after saving.
            if (Clipboard.GetImage() is System.Drawing.Bitmap img)
            {
                var fileName = PathHelper.GetTempFileName(".png");
                using (img)
                    img.Save(fileName, ImageFormat.Png);
                files.Add(fileName);
            }
            else
            {
                var clipboardFiles = ApplicationClipboard.GetFromClipboard();
                if (clipboardFiles != null)                
                    files.AddRange(clipboardFiles.Select(p => p.FullFileName));                
            }

            // Returns an empty array when the clipboard holds neither an image nor application
            // files.
            return files.ToArray();
        }

        private void SendAttachments(string[] fileFullNames)
        {
            try
            {
                var viewModel = new AttachmentListVM(fileFullNames);
                // Anything other than an explicit true, including a closed dialog that returns
                // null, cancels the attachment.
                if (AllarenUIManager.ShowViewDialog(viewModel) != true)
                    return;

                var sb = viewModel.Links;
                // Attachment links go into the message as formatted text, so plain-text mode is
                // switched off in both the shared flag and the toggle button.
                if (ChatConversationViewModel.IsMessageFormatText)
                {
                    ChatConversationViewModel.IsMessageFormatText = false;
                    TIB_TextFormat.IsChecked = false;
                }

                // The links replace an empty message, or go on a new line after existing text. The
                // caret then moves to the end so typing continues after them.
                if (String.IsNullOrEmpty(TB_Message.Text))
                    TB_Message.Text = sb.ToString();
                else
                    TB_Message.AppendText(Environment.NewLine + sb.ToString());

                TB_Message.CaretIndex = TB_Message.Text.Length;
            }
            catch (Exception ex)
            {
                AllarenUIManager.ShowException(this, ex);
            }
        }

        #endregion
    }
}
