/*
 * Exports, through MEF, an IBiometricEngine whose two form factories each return a new
 * RegisteringIdentificatingForm and whose IdentificatingInstance returns null. DeviceExists probes
 * for the device by constructing a RegisteringIdentificatingCtrl.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel;
using Zalledor.Services.Biometric.ZK.Forms;

namespace Zalledor.Services.Biometric.ZK
{
    [Export(typeof(IBiometricEngine))]
    [Description("Obsluga urzadzenia biometrycznego firmy ZK (ControlSys)")]
    public class ZKBiometricEngine : IBiometricEngine
    {
        public IRegisteringForm RegisteringFormInstance()
        {
            return new RegisteringIdentificatingForm();
        }

        public IIdentificating IdentificatingInstance()
        {
            return null;
        }

        public IIdentificatingForm IdentificatingFormInstance()
        {
            return new RegisteringIdentificatingForm();
        }

        public bool DeviceExists
        {
            get
            {
                // The answer is cached after the first probe: a constructor exception yields
                // false, and otherwise the probe control is disposed at once and the result is
                // true.
                if (_deviceExists != null) return _deviceExists.Value;

                try
                {
                    using (new RegisteringIdentificatingCtrl())
                    {
                        _deviceExists = true;
                    }
                }
                catch (Exception)
                {
                    //error becouse ocx cannot be loaded
                    _deviceExists = false;
                    return false;
                }
                _deviceExists = true;

                return true;
            }
        }

        private bool? _deviceExists;
    }

}
