/*
 * Helpers for WinForms controls: a scale factor that is fixed at 1, and emptying a control
 * collection while disposing of every control it held.
 */
using System.Linq;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls
{
    internal static class ControlExtensions
    {
        public static double GetScaleFactor(this Control control)
        {
            return 1;
        }

        /// <summary>
        /// Removes every control of the collection and disposes it.
        /// </summary>
        public static void ClearAndDispose(this Control.ControlCollection controls)
        {
            // The controls are copied to an array first because Clear empties the collection that
            // would otherwise be enumerated.
            var removed = controls.Cast<Control>().ToArray();
            controls.Clear();
            foreach (var control in removed)
                control.Dispose();
        }
    }
}
