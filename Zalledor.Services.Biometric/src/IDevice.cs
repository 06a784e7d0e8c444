/*
 * Contracts for a capture device: IDeviceBasic covers connection and sensor identity, and IDevice
 * adds enrolment, with started, pending and finished events, on top of identification.
 */
using System;


namespace Zalledor.Services.Biometric
{
    public interface IDevice : IIdentificating, IDeviceBasic
    {
        /// <summary>
        /// samplesCount defaults to 3, the same count the registering form passes.
        /// </summary>
        void StartRegistering(string IDFor, int samplesCount = 3);
        void StopRegistering();
        event EventHandler<RegistrationStartedEventArgs> OnRegistrationStarted;
        event EventHandler<RegistrationPendingEventArgs> OnRegistrationPending;
        event EventHandler<RegistrationFinishedEventArgs> OnRegistrationFinished;
        event EventHandler OnIdentificationStarted;
        event EventHandler OnIdentificationFinished;
    }

    public interface IDeviceBasic
    {
        void ConnectToDevice();
        void DisconnectFromDevice();
        bool IsConnected { get; }
        int SensorsCount { get; }
        int SensorIndex { get; }
        string SerialNo { get; }
    }
}
