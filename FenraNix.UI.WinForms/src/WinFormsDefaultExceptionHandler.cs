/*
 * Shows exception reports in a WinForms dialog and adds GDI, user-object and working-set figures
 * to the system information text.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using FenraNix.UI.WinForms.Utils;
using FenraNix.UI.WinForms.Windows;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms
{
    public class WinFormsDefaultExceptionHandler : DefaultExceptionHandler
    {
        /// <summary>
        /// Blocks in ShowDialog until the box closes, disposes it, and only then returns an already
        /// completed task. The details and help links run their commands while the box is open.
        /// </summary>
        protected override Task ShowExceptionAsync(UIAppContext appContext, object context, string title, string message, IUICommandResult showDetailsCommand, IUICommandResult showHelpCommand, string showHelpTitle)
        {
            var box = new ExceptionBox(message) { Text = title };

            if (showDetailsCommand != null)
                box.ShowDetails += (s, e) => UIManager.ExecuteAsync(null, showDetailsCommand);

            if (showHelpCommand != null)
            {
                box.LinkText = showHelpTitle;
                box.LinkClicked += (s, e) => UIManager.ExecuteAsync(null, showHelpCommand);
            }

            box.ShowDialog();
            box.Dispose();

            return Task.CompletedTask;
        }

        protected internal override string GetSystemInformation()
        {
            var result = new StringBuilder();

            // The base text is trimmed so exactly one blank line separates it from the resource
            // counts.
            result.AppendLine(base.GetSystemInformation().Trim());

            result.AppendLine();
            result.AppendFormatLine("GDI: {0}", Win32Native.GetGuiResourcesGdiCount());
            result.AppendFormatLine("User Objects: {0}", Win32Native.GetGuiResourcesUserCount());
            result.AppendFormatLine("Using Memory: {0} MB", GetMemoryString((ulong)Process.GetCurrentProcess().WorkingSet64));
            result.AppendLine();

            return result.ToString();
        }

        /// <summary>
        /// Gives whole megabytes, truncated and grouped with spaces: 1,610,612,736 bytes gives
        /// 1536, which prints as 1 536.
        /// </summary>
        private static string GetMemoryString(ulong memoryInBytes)
        {
            var nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
            return (memoryInBytes / 1024 / 1024).ToString("n", nfi);
        }
    }
}
