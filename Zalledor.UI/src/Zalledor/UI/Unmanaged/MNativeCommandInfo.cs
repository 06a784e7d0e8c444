/*
 * Holds native pointers to a command and an icon for a native command. Explicit disposal reaches
 * flu through ReleaseManaged, while Dispose(false) calls flu directly, so both paths end in the
 * same cleanup.
 */
namespace Zalledor.UI.Unmanaged;

using global::System;
using global::System.Drawing;
using global::System.Runtime.InteropServices;
using global::Zalledor.Core;
using global::Zalledor.UI.Selectors;
using global::Zalledor.UI.Views.Native;

/// <summary>
/// Informacje o poleceniu natywnym.
/// </summary>
internal unsafe partial class MNativeCommandInfo : NativeCommandInfo, IDisposable {

    private global::CUICommand* m_command = null;

    private global::CMyIconC* m_oldIcon = null;

    private void ReleaseManaged() {
        flu();
    }

    [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptionsAttribute]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            ReleaseManaged();
        } else {
            flu();
        }
    }

    public override sealed void Dispose() {
        this.Dispose(true);
        // Stops a later finalization pass from running the cleanup a second time.
        global::System.GC.SuppressFinalize(this);
    }
}
