/*
 * A disposable identification window that can be shown normally or kept hidden.
 */
using Zalledor.Services.Biometric.Resources;
using System;

namespace Zalledor.Services.Biometric
{
    public interface IIdentificatingForm : IIdentificating,IDeviceBasic, IDisposable
    {
        void Show();
        void ShowHidden();
    }

}
