/*
 * Factory contract that hands out the registering form, the identification object and the
 * identifying form, and reports whether a device exists.
 */
using Zalledor.Services.Biometric.ZK;

namespace Zalledor.Services.Biometric
{
    /// <summary>
    /// The fixed GUID gives the interface a stable COM identity.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("911B58A5-E2F5-46B5-8477-DFAB4ABA3CA9")]
    public interface IBiometricEngine
    {
        IRegisteringForm RegisteringFormInstance();
        IIdentificating IdentificatingInstance();
        IIdentificatingForm IdentificatingFormInstance();
        bool DeviceExists
        {
            get;
        }
    }
}
