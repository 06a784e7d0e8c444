/*
 * Turns an exception into a message shown through the app context. HandleExceptionAsync picks the
 * text and title, builds the details and help commands through virtual hooks, and passes them all
 * to ShowExceptionAsync. Subclasses change the result by overriding those hooks or the two Allow
 * flags, which are off by default. The default ShowExceptionAsync shows only the title and
 * message; an override receives the commands and can offer them.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading.Tasks;

namespace FenraNix.UI
{
    public interface IExceptionHandler
    {
        Task HandleExceptionAsync(UIAppContext appContext, object context, Exception exception);
    }

    /// <summary>
    /// Shows an exception to the user: a UserException by its message alone, any other with the
    /// platform's general text, plus a details command and, where there is one, a help command.
    /// </summary>
    public class DefaultExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// When overridden to true, the details command opens a window on the exception object
        /// instead of showing a text message.
        /// </summary>
        protected virtual bool AllowObjectBrowser => false;
        /// <summary>
        /// When true, the details text also lists the Data entries of the exception and of each
        /// inner exception.
        /// </summary>
        protected virtual bool AllowCustomExceptionProperties => false;

        public Task HandleExceptionAsync(UIAppContext appContext, object context, Exception exception)
        {
            // A null exception shows nothing and completes at once.
            if (exception == null)
                return Task.CompletedTask;

            // A UserException shows only its own message, titled Information; any other exception
            // shows its whole message chain, titled Error.
            var message = exception is UserException ? exception.Message : GetExceptionMessage(exception);
            var showDetailsCommand = CreateShowExceptionDetailsCommand(appContext, context, exception);
            var showHelpCommand = CreateShowExceptionHelpCommand(appContext, context, exception, out var showHelpTitle);

            return ShowExceptionAsync(appContext, context, exception is UserException ? "Information" : "Error", message, showDetailsCommand, showHelpCommand, showHelpTitle);
        }

        protected virtual Task ShowExceptionAsync(UIAppContext appContext, object context, string title, string message, IUICommandResult showDetailsCommand, IUICommandResult showHelpCommand, string showHelpTitle)
        {
            // Only the title and message are shown here; the commands and help title are for
            // overrides.
            return appContext.ShowMessageAsync(context, new UIMessage(UIMessageType.Error, message, title));
        }

        protected virtual IUICommandResult CreateShowExceptionDetailsCommand(UIAppContext appContext, object context, Exception exception)
        {
            if (AllowObjectBrowser)
                return UICommand.ShowWindow(exception);

            return new UIMessage(UIMessageType.Error, GetExceptionDetails(exception), "Details", exception);
        }
        protected virtual IUICommandResult CreateShowExceptionHelpCommand(UIAppContext appContext, object context, Exception exception, out string showHelpTitle)
        {
            // There is no help by default; an override can return a command and set its title.
            showHelpTitle = null;
            return null;
        }

        protected virtual string GetExceptionMessage(Exception exception)
        {
            var result = new StringBuilder();
            // Walks down the inner-exception chain, one message per line. For example, "Save
            // failed" wrapping "Disk full" gives those two lines, and the trailing line break is
            // trimmed.
            for (var e = exception; e != null; e = e.InnerException)
                result.AppendLine(e.Message);
            return result.ToString().Trim();
        }
        protected virtual string GetExceptionDetails(Exception exception)
        {
            var result = new StringBuilder();
            // ToString already includes the type, the stack trace and the inner exceptions.
            result.AppendLine(exception.ToString());

            if (AllowCustomExceptionProperties)
            {
                for (var e = exception; e != null; e = e.InnerException)
                {
                    foreach (DictionaryEntry entry in e.Data)
                        result.AppendLine(entry.Key + ": " + entry.Value);
                }
            }

            // A blank line separates the exception text from the system information.
            result.AppendLine();
            result.AppendLine(GetSystemInformation());
            return result.ToString();
        }
        protected internal virtual string GetSystemInformation()
        {
            var result = new StringBuilder();
            result.AppendLine("OS: " + Environment.OSVersion);
            result.AppendLine("CLR: " + Environment.Version);
            result.AppendLine("64-bit process: " + Environment.Is64BitProcess);
            // Without a current platform this line ends empty, because a null value concatenates
            // as nothing.
            result.AppendLine("Platform: " + UIPlatform.Current?.Name);
            return result.ToString();
        }
    }
}
