/*
 * Opens a color picker dialog whose type lives in an assembly loaded at run time from a resource;
 * the assembly is loaded on first use and cached, and the dialog is created by type name, driven
 * through dynamic calls and disposed after it closes.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace FenraNix.WinPaint.Helpers
{
    internal static class ColorPickerHelper
    {
        private static Assembly _cyotekWindowsFormsAssembly;
        private static Assembly CyotekWindowsFormsAssembly
        {
            get
            {
                if (_cyotekWindowsFormsAssembly == null)
                    _cyotekWindowsFormsAssembly = Assembly.Load(Resources.Assemblies.Cyotek_Windows_Forms_ColorPicker);

                return _cyotekWindowsFormsAssembly;
            }
        }

        public static Color ShowColorPickerDialog(Color color)
        {
            dynamic dialog = Activator.CreateInstance(CyotekWindowsFormsAssembly.GetType("Cyotek.Windows.Forms.ColorPickerDialog"));
            using ((IDisposable)dialog)
            {
                dialog.Color = color;
                dialog.ShowDialog();

                return (Color)dialog.Color;
            }
        }
    }
}
