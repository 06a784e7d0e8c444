/*
 * Switches the control to Select mode; it needs only an open document, so it also works on
 * read-only documents.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands;

public class RectangleSelectCommand : PaintCommand
{
    public override string Text => Names.RectangleSelect;
    public override Image Icon => Icons.select_rectangular_16x16;

    public override bool CanExecute(PaintControl control)
    {
        return control.Document != null;
    }
    public override void Execute(PaintControl control)
    {
        if (!CanExecute(control))
            return;

        control.Mode = PaintMode.Select;
    }
}
