/*
 * A row of keyboard elements, with a vertical margin that Calculate adds above the row.
 */
using System.Collections.Generic;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardLayoutRow : List<VirtualKeyboardElement>
    {
        public double Margin { get; set; }

        public VirtualKeyboardLayoutRow() { }
        public VirtualKeyboardLayoutRow(double margin)
        {
            Margin = margin;
        }

        /// <summary>
        /// The cast selects List.Add, so this overload does not call itself.
        /// </summary>
        public void Add(VirtualKeyboardKey key)
        {
            Add((VirtualKeyboardElement)key);
        }
    }
}
