using System;

namespace Foundation.S3.Drive
{
    /// <summary>
    /// Thrown when a Dokan op (or crawler / write-back path) tries to reach
    /// the backend S3 bucket while the drive service is running in
    /// <see cref="S3DriveOptions.Offline"/> mode.
    /// </summary>
    public sealed class OfflineException : Exception
    {
        /// <summary>
        /// Only a message constructor is provided, so no inner exception can be attached.
        /// </summary>
        public OfflineException(string message) : base(message) { }
    }
}
