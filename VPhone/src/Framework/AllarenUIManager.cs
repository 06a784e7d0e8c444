using System;
using FenraNix.UI;

namespace VPhone.Framework
{
    public static class AllarenUIManager
    {
        /// <summary>
        /// The error's message; a UserException's as it is, others with the error's type.
        /// </summary>
        public static void ShowException(object owner, Exception exception)
        {
            var text = exception is UserException ? exception.Message : $"{exception.GetType().Name}: {exception.Message}";
            System.Windows.MessageBox.Show(text, ApplicationInfo.ProductName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows the view model's window (FenraNix.UI) as a dialog; true when it was accepted.
        /// </summary>
        public static bool? ShowViewDialog(object viewModel)
        {
            return UIManager.ShowWindowAsync(viewModel).GetAwaiter().GetResult()?.Result;
        }
    }
}
