/*
 * Selects the whole image through the control; it needs only an open document, read-only ones
 * included.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands;

public class SelectAllCommand : PaintCommand
{
    public override string Text => Names.SelectAll;
    public override Image Icon => null;

    public override bool CanExecute(PaintControl control)
    {
        return control.Document != null;
    }
    public override void Execute(PaintControl control)
    {
        if (!CanExecute(control))
            return;

        control.SelectAll();
    }
}
