using System;

namespace FenraNix.UI
{
    /// <summary>
    /// An error meant for the user: handlers show its message alone.
    /// </summary>
    internal class UserException : Exception
    {
        public UserException(string message) : base(message) { }
        public UserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
