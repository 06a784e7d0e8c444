/*
 * Shows an exception to the user in a message box: a UserException shows only its message, and any
 * other exception shows the full text built by UserMessageHelper. A null exception is ignored.
 */
using System;
using System.Windows.Forms;
using FenraNix.Utils;

namespace FenraNix.UI
{
    internal class DefaultExceptionHandler : IExceptionHandler
    {
        public void HandleException(object context, Exception exception)
        {
            if (exception == null)
                return;

            MessageBox.Show(exception is UserException
                    ? exception.Message
                    : UserMessageHelper.GetFullExceptionMessage(exception),
                "Application Exception");
        }
    }
}
