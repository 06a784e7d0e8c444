/*
 * Turns any filter type with a parameterless constructor into a paint command: a fresh filter and
 * the active image go to a TransformPage dialog, whose Result replaces the image on OK, while
 * cancel returns null.
 */
using System.Linq;
using System.Windows.Forms;
using FenraNix.Drawing.Filters;
using FenraNix.UI;
using FenraNix.WinPaint.Tools;

namespace FenraNix.WinPaint.Commands
{
    /// <summary>
    /// Text keeps the part of the filter's display name after its last dot, e.g. 'Color.Invert'
    /// gives 'Invert', and is null when there is no display name.
    /// </summary>
    public class EffectCommand<T> : PaintCommand where T : IFilter<Drawing.Rgb>, new()
    {
        // Properties

        public override string Text => UIMemberDescriptor.Create(typeof(T)).DisplayName?.Split('.').Last();

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ProcessActiveImage(x =>
            {
                using (var dialog = new TransformPage(new T(), x))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                        return dialog.Result;
                    return null;
                }
            }, Text);
        }
    }
}
