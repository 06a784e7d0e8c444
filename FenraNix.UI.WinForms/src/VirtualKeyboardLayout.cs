/*
 * Computes positions for a grid of keyboard elements: Calculate measures the whole layout, then
 * places rows top to bottom and elements left to right. Each row moves down by its margin plus its
 * tallest element's height, capped at 1. The layout and every row must be non-empty, since Max
 * throws on an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardLayout : List<VirtualKeyboardLayoutRow>
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public void Calculate()
        {
            Width = this.Max(x => x.Sum(y => y.Width + y.Margin));
            Height = this.Sum(x => x.Margin + Math.Min(1, x.Max(y => y.Height)));

            var top = 0.0;
            for (var i = 0; i < this.Count; i++)
            {
                var row = this[i];
                var left = 0.0;
                top += row.Margin;

                for (var j = 0; j < row.Count; j++)
                {
                    var item = row[j];
                    // Margin is a gap before the element: widths 1 with margin 0.5 give X = 0.5
                    // and then X = 2.
                    item.X = left + item.Margin;
                    item.Y = top;
                    left = item.X + item.Width;
                }

                top += Math.Min(1, row.Max(x => x.Height));
            }
        }
    }
}
