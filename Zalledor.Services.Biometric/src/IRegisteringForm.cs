/*
 * A disposable enrolment window: set IDFor, show it, and receive the ID and template on success.
 */
using System;
using System.Windows.Forms;

namespace Zalledor.Services.Biometric
{
    public interface IRegisteringForm : IDisposable, IDeviceBasic
    {
            event EventHandler<RegisteringSuccessfullEventArgs> OnRegisteringSuccessfull;
            string IDFor { get; set; }
            DialogResult ShowDialog();
            DialogResult ShowModalDialog();
    }
}
