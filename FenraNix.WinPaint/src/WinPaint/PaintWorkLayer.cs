using System;
using System.Drawing;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// Uncommitted work shown over the document (a lifted selection, a figure being drawn); Apply
    /// writes it into the document as one undoable operation.
    /// </summary>
    public abstract class PaintWorkLayer : IDisposable
    {
        public abstract PaintMode PaintMode { get; }
        /// <summary>
        /// False when the layers cover the document image themselves.
        /// </summary>
        public abstract bool DrawImageBackground { get; }
        /// <summary>
        /// True when the layers show at full strength only inside the selected region.
        /// </summary>
        public abstract bool ClipBySelection { get; }

        public abstract PaintLayer[] GetLayers();
        public abstract void Apply(PaintControl control);
        public abstract Bitmap Cut(PaintControl control);
        public abstract Bitmap Copy(PaintControl control);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
