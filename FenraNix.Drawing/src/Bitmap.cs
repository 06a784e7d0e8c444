using System;
using System.Drawing;
using System.Threading.Tasks;
using FenraNix.Utils;

namespace FenraNix.Drawing
{
    /// <summary>
    /// Fast bitmap of T pixels over raw memory. Pixel i is (i % Width, i / Width). Indexers check
    /// bounds; the *Unsafe members and pointers do not. Disposing releases (or unlocks) the memory.
    /// </summary>
    public unsafe class Bitmap<T> : IDisposable where T : unmanaged
    {
        public BitmapContent Data { get; }

        public int Width => Data.Width;
        public int Height => Data.Height;
        public int PixelCount => Data.Width * Data.Height;

        public T this[int index]
        {
            get
            {
                Guard.ArgumentIndexInRange(index, nameof(index), PixelCount);
                return GetPixelUnsafe(index % Width, index / Width);
            }
            set
            {
                Guard.ArgumentIndexInRange(index, nameof(index), PixelCount);
                SetPixelUnsafe(index % Width, index / Width, value);
            }
        }
        public T this[int x, int y]
        {
            get
            {
                CheckLocation(x, y);
                return GetPixelUnsafe(x, y);
            }
            set
            {
                CheckLocation(x, y);
                SetPixelUnsafe(x, y, value);
            }
        }
        public T this[Point point]
        {
            get => this[point.X, point.Y];
            set => this[point.X, point.Y] = value;
        }

        public Bitmap(BitmapContent content)
        {
            Guard.ArgumentNotNull(content, nameof(content));
            if (content.PixelSize != sizeof(T))
                throw new ArgumentException($"Pixel size is different then size of {typeof(T).Name} struct.", nameof(content));

            Data = content;
        }
        public Bitmap(int width, int height) : this(BitmapContent.Create(width, height, sizeof(T)))
        {
        }

        /// <summary>
        /// Derived bitmaps return their own type, so a clone or a view can be cast back.
        /// </summary>
        protected virtual Bitmap<T> CreateInstance(BitmapContent content)
        {
            return new Bitmap<T>(content);
        }

        #region Pixels

        public T GetPixelUnsafe(int x, int y)
        {
            return *GetPixelPointer(x, y);
        }
        public void SetPixelUnsafe(int x, int y, T value)
        {
            *GetPixelPointer(x, y) = value;
        }
        public T* GetPixelPointer(int x, int y)
        {
            return (T*)(Data.GetRow(y) + x * sizeof(T));
        }

        private void CheckLocation(int x, int y)
        {
            Guard.ArgumentIndexInRange(x, nameof(x), Width);
            Guard.ArgumentIndexInRange(y, nameof(y), Height);
        }

        #endregion

        #region Copy

        /// <summary>
        /// The clone owns new memory, so it outlives this bitmap.
        /// </summary>
        public Bitmap<T> Clone()
        {
            return CreateInstance(Data.Clone());
        }
        /// <summary>
        /// A view shares this bitmap's memory, its (0, 0) being (x, y) here; the area is not
        /// checked and the view must not outlive this bitmap.
        /// </summary>
        public Bitmap<T> CreateViewUnsafe(int x, int y, int width, int height)
        {
            return CreateInstance(Data.CreateViewUnsafe(x, y, width, height));
        }
        public void CopyTo(Bitmap<T> destination)
        {
            Guard.ArgumentNotNull(destination, nameof(destination));

            Data.CopyTo(destination.Data);
        }
        public void Clear(T value)
        {
            Process((ref T x) => x = value);
        }

        #endregion

        #region Process

        public void Process(PixelAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            for (var y = 0; y < Height; y++)
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y));
        }
        public void Process(PixelWithIndexAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            for (var y = 0; y < Height; y++)
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y), y * Width + x);
        }
        public void Process(PixelWithLocationAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            for (var y = 0; y < Height; y++)
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y), x, y);
        }

        /// <summary>
        /// Rows run in parallel, so the action must not depend on the order of pixels.
        /// </summary>
        public void ProcessParallel(PixelAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Parallel.For(0, Height, y =>
            {
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y));
            });
        }
        public void ProcessParallel(PixelWithIndexAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Parallel.For(0, Height, y =>
            {
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y), y * Width + x);
            });
        }
        public void ProcessParallel(PixelWithLocationAction<T> action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            Parallel.For(0, Height, y =>
            {
                for (var x = 0; x < Width; x++)
                    action(ref *GetPixelPointer(x, y), x, y);
            });
        }
        /// <summary>
        /// The transform gets an unchanged copy of the bitmap, the pixel index and the pixel, so
        /// results written here never feed back into later pixels.
        /// </summary>
        public void StateSafeTransformParallel(Func<Bitmap<T>, int, T, T> transform)
        {
            Guard.ArgumentNotNull(transform, nameof(transform));

            using (var state = Clone())
                ProcessParallel((ref T x, int i) => x = transform(state, i, state.GetPixelUnsafe(i % Width, i / Width)));
        }

        #endregion

        public void Dispose()
        {
            Data.Dispose();
        }
    }
}
