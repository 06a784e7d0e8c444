/*
 * A message for the user with a type, text, optional title and optional exception; because it is
 * an IUICommandResult, a command can also return one.
 */
using System;

namespace FenraNix.UI
{
    public enum UIMessageType
    {
        Information,
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// A message for the user; as a command result it is shown when the command ends.
    /// </summary>
    public class UIMessage : IUICommandResult
    {
        public UIMessageType Type { get; }
        public string Message { get; }
        public string Title { get; }
        public Exception Exception { get; }

        public UIMessage(UIMessageType type, string message, string title = null, Exception exception = null)
        {
            Type = type;
            Message = message;
            Title = title;
            Exception = exception;
        }

        public static UIMessage Create(UIMessageType type, string message) => new UIMessage(type, message);
        /// <summary>
        /// Uses the exception's Message as the text and keeps the exception itself; a null
        /// exception throws NullReferenceException here.
        /// </summary>
        public static UIMessage CreateFromException(Exception exception) => new UIMessage(UIMessageType.Error, exception.Message, null, exception);
    }
}
