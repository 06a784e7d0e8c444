/*
 * Base for commands run against a PaintControl: subclasses supply Text and Execute, while GetText,
 * GetIcon and CanExecute default to the fixed Text, Icon and true and may vary per control.
 */
using System.Drawing;

namespace FenraNix.WinPaint.Commands
{
    public abstract class PaintCommand
    {
        public abstract string Text { get; }
        public virtual Image Icon { get { return null; } }

        public virtual bool CanExecute(PaintControl control) { return true; }
        public virtual string GetText(PaintControl control)  { return Text; }
        public virtual Image GetIcon(PaintControl control)   { return Icon; }

        public abstract void Execute(PaintControl control);
    }
}
