using System;

namespace VPhone.Framework
{
    /// <summary>
    /// An error whose message is meant for the user as it is.
    /// </summary>
    public class UserException : Exception
    {
        public UserException(string message) : base(message) { }
        public UserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
