/*
 * Clears the control's selected region; it needs only an open document, so it stays enabled for
 * read-only documents too.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands;

public class ClearSelectionCommand : PaintCommand
{
    public override string Text => Names.ClearSelection;
    public override Image Icon => null;

    public override bool CanExecute(PaintControl control)
    {
        return control.Document != null;
    }
    public override void Execute(PaintControl control)
    {
        if (!CanExecute(control))
            return;

        control.ClearSelectedRegion();
    }
}
