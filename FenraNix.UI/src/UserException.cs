using System;

namespace FenraNix.UI
{
    /// <summary>
    /// An error meant for the user: its message is shown as it is, without technical details.
    /// </summary>
    public class UserException : Exception
    {
        public UserException(string message) : base(message) { }
        public UserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
