using System;
using System.Text;
using System.Windows.Forms;

namespace FenraNix.Utils
{
    internal static class UserMessageHelper
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one per line.
        /// </summary>
        public static string GetFullExceptionMessage(Exception exception)
        {
            var sb = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                    sb.AppendLine();
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shows the full message over the context window, when the context is one.
        /// </summary>
        public static void ShowException(object context, Exception exception)
        {
            if (exception == null)
                return;

            MessageBox.Show(context as IWin32Window, GetFullExceptionMessage(exception), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
