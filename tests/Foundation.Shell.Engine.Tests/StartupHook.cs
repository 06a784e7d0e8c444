using System.Runtime.InteropServices;

/// <summary>
/// Loaded into every engine started here (DOTNET_STARTUP_HOOKS): on SIGUSR1 it runs GC.Collect,
/// WaitForPendingFinalizers and GC.Collect, then prints "GC done".
/// </summary>
internal static class StartupHook
{
    private static PosixSignalRegistration? s_usr1;

    public static void Initialize() => s_usr1 = PosixSignalRegistration.Create((PosixSignal)10, c =>
    {
        c.Cancel = true;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Console.WriteLine("GC done");
    });
}
