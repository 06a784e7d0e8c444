namespace FenraNix.UI.WinForms.Utils
{
    /// <summary>
    /// Win32 flags of the calls in Win32Native.
    /// </summary>
    internal static class NativeConstants
    {
        public const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        public const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        public const int FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000;
    }
}
