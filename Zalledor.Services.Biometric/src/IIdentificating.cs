/*
 * Plain data types passed between the device classes and their callers: registration progress and
 * result events, identification results with a match score, and an exception raised when a
 * template object cannot be used.
 */
using System;
namespace Zalledor.Services.Biometric
{
    public class RegistrationStartedEventArgs : EventArgs
    {
        public int triesLeft;
    }

    public class RegistrationPendingEventArgs : RegistrationStartedEventArgs
    {
        /// <summary>
        /// Set from the engine's quality code being zero, while Quality holds the separate last
        /// quality reading.
        /// </summary>
        public bool QualityOK;
        public int Quality;
    }

    public class RegistrationFinishedEventArgs : EventArgs
    {
        public bool Successed;
        public string IDFor;
        public ITemplate FingerprintTemplate;
    }

    public class FingerPrintTemplateErrorException : Exception
    {
        public FingerPrintTemplateErrorException(string message) : base(message)
        {

        }
    }


    public class IdentificationEventArgs : EventArgs
    {
        public string IDFor { get; set; }
        public int Score { get; set; }
    }

    public class RegisteringSuccessfullEventArgs : EventArgs
    {
        public string IDFor { get; set; }
        public ITemplate FingerprintTemplate { get; set; }
    }
}
