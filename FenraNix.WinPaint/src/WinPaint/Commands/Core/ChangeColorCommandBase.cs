/*
 * Base for commands that edit one color of the control. Subclasses supply GetColor and SetColor.
 * Execute opens the color dialog seeded with the current color and stores the result through
 * SetColor, and GetIcon draws a swatch of that color.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands.Core
{
    public abstract class ChangeColorCommandBase : PaintCommand
    {
        /// <summary>
        /// The internal constructor keeps subclasses inside this assembly.
        /// </summary>
        internal ChangeColorCommandBase()
        {
        }

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;
            
            this.SetColor(control, ColorPickerHelper.ShowColorPickerDialog(this.GetColor(control)));
        }
        public override Image GetIcon(PaintControl control)
        {
            var bitmap = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bitmap))
            {
                using (var brush = new SolidBrush(this.GetColor(control)))
                    g.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
                // DrawRectangle covers width plus one pixel, so the border size is reduced by one
                // to fit inside the 16-pixel bitmap.
                g.DrawRectangle(Pens.Silver, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            }
            return bitmap;
        }
        
        #region Abstract

        protected abstract Color GetColor(PaintControl control);
        protected abstract void SetColor(PaintControl control, Color color);

        #endregion
    }
}
