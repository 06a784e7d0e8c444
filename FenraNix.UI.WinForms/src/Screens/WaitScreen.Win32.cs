/*
 * Implements IWaitScreen.Close explicitly by calling the form's Close.
 */
using FenraNix.UI.Screens;

#nullable enable

namespace FenraNix.UI.WinForms.Screens
{
    public sealed partial class WaitScreen : IWaitScreen
    {
        void IWaitScreen.Close()
        {
            Close();
        }
    }
}
