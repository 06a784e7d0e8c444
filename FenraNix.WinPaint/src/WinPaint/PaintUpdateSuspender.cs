/*
 * ObjectSuspender bound to a PaintControl, grouping canvas updates in PaintCanvas.
 */
using FenraNix.ComponentModel;
using FenraNix.WinPaint.CanvasModes;

namespace FenraNix.WinPaint
{
    class PaintUpdateSuspender : ObjectSuspender
    {
        public PaintUpdateSuspender(PaintControl pc) : base(pc) { }
    }
}
