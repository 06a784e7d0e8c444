/*
 * Drawing-tool root; the internal constructor limits direct subclasses to this assembly, and Mode
 * names each tool's kind.
 */
namespace FenraNix.WinPaint.DrawObjects
{
    public abstract class DrawObject
    {
        internal DrawObject() { }

        public abstract DrawObjectMode Mode { get; }
    }
}
