using System;
using System.Runtime.InteropServices;
using FenraNix.Utils;

namespace FenraNix.Drawing
{
    /// <summary>
    /// Raw pixel memory: Height rows of Width pixels, PixelSize bytes each, rows Stride bytes apart.
    /// Channel bytes follow the System.Drawing order (blue, green, red, alpha).
    /// </summary>
    public abstract class BitmapContent : IDisposable
    {
        public IntPtr Scan0 { get; }
        public int Width { get; }
        public int Height { get; }
        public int Stride { get; }
        public int PixelSize { get; }

        public abstract bool IsView { get; }

        protected BitmapContent(IntPtr scan0, int width, int height, int stride, int pixelSize)
        {
            Scan0 = scan0;
            Width = width;
            Height = height;
            Stride = stride;
            PixelSize = pixelSize;
        }
        ~BitmapContent()
        {
            Dispose(false);
        }

        /// <summary>
        /// New zeroed memory owned by the returned content.
        /// </summary>
        public static BitmapContent Create(int width, int height, int pixelSize)
        {
            Guard.ArgumentNonNegative(width, nameof(width));
            Guard.ArgumentNonNegative(height, nameof(height));

            return new MemoryContent(width, height, pixelSize);
        }

        /// <summary>
        /// Copies the pixels into new memory, so the clone is never a view.
        /// </summary>
        public BitmapContent Clone()
        {
            var clone = Create(Width, Height, PixelSize);
            CopyTo(clone);
            return clone;
        }
        /// <summary>
        /// Shares this memory; nothing is checked, so the area must lie inside this content.
        /// </summary>
        public BitmapContent CreateViewUnsafe(int x, int y, int width, int height)
        {
            return new ViewContent(this, x, y, width, height);
        }

        public unsafe void CopyTo(BitmapContent destination)
        {
            Guard.ArgumentNotNull(destination, nameof(destination));

            if (Width != destination.Width || Height != destination.Height || PixelSize != destination.PixelSize)
                throw new ArgumentException("Bitmaps sizes are not equal.", nameof(destination));

            var rowSize = Width * PixelSize;
            for (var y = 0; y < Height; y++)
                Buffer.MemoryCopy(GetRow(y), destination.GetRow(y), rowSize, rowSize);
        }

        /// <summary>
        /// Maps every channel byte through one table.
        /// </summary>
        public unsafe void ApplyLut(byte[] lut)
        {
            Guard.ArgumentNotNull(lut, nameof(lut));

            var rowSize = Width * PixelSize;
            for (var y = 0; y < Height; y++)
            {
                var row = GetRow(y);
                for (var i = 0; i < rowSize; i++)
                    row[i] = lut[row[i]];
            }
        }
        /// <summary>
        /// Maps the red, green and blue channels through their own tables; other bytes are kept.
        /// </summary>
        public unsafe void ApplyLut(byte[] red, byte[] green, byte[] blue)
        {
            Guard.ArgumentNotNull(red, nameof(red));
            Guard.ArgumentNotNull(green, nameof(green));
            Guard.ArgumentNotNull(blue, nameof(blue));

            for (var y = 0; y < Height; y++)
            {
                var px = GetRow(y);
                for (var x = 0; x < Width; x++, px += PixelSize)
                {
                    px[0] = blue[px[0]];
                    px[1] = green[px[1]];
                    px[2] = red[px[2]];
                }
            }
        }

        internal unsafe byte* GetRow(int y)
        {
            return (byte*)Scan0 + (long)y * Stride;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }

        private sealed class MemoryContent : BitmapContent
        {
            private IntPtr m_memory;

            public override bool IsView => false;

            public MemoryContent(int width, int height, int pixelSize) : this(Allocate(width * height * pixelSize), width, height, pixelSize) { }
            private MemoryContent(IntPtr memory, int width, int height, int pixelSize) : base(memory, width, height, width * pixelSize, pixelSize)
            {
                m_memory = memory;
            }

            private static unsafe IntPtr Allocate(int size)
            {
                var memory = Marshal.AllocHGlobal(Math.Max(1, size));
                var p = (byte*)memory;
                for (var i = 0; i < size; i++)
                    p[i] = 0;
                return memory;
            }

            protected override void Dispose(bool disposing)
            {
                if (m_memory == IntPtr.Zero)
                    return;

                Marshal.FreeHGlobal(m_memory);
                m_memory = IntPtr.Zero;
            }
        }
        private sealed class ViewContent : BitmapContent
        {
            // Keeps the owner alive while the view is used.
            private readonly BitmapContent m_owner;

            public override bool IsView => true;

            public ViewContent(BitmapContent owner, int x, int y, int width, int height)
                : base(owner.Scan0 + y * owner.Stride + x * owner.PixelSize, width, height, owner.Stride, owner.PixelSize)
            {
                m_owner = owner;
            }
        }
    }
}
