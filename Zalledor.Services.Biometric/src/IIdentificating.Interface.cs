/*
 * Identification contract: templates are registered under an ID, identification runs between Start
 * and Stop, and matches or poor-quality captures arrive as events.
 */
using System;

namespace Zalledor.Services.Biometric
{
    public interface IIdentificating : IDeviceBasic
    {
        event EventHandler<IdentificationEventArgs> OnIdentificatedSuccessfully;
        event EventHandler OnQualityBad;
        void RegisterTemplate(string idFor, ITemplate fingerprintTemplate);
        ITemplate FindTemplate(string idFor);
        void StartIdentificating();
        void StopIdentificating();
        bool IsNowIdentificating { get; }
    }
}
