namespace FenraNix.WinPaint.Resources
{
    /// <summary>
    /// Assemblies loaded at run time from embedded bytes. The colour picker library is not served
    /// here; the bytes are those of the stand-in in stubs/Cyotek.Windows.Forms.ColorPicker.
    /// </summary>
    internal static class Assemblies
    {
        public static byte[] Cyotek_Windows_Forms_ColorPicker => ResourceBytes.Read("Cyotek.Windows.Forms.ColorPicker.dll");
    }
}
