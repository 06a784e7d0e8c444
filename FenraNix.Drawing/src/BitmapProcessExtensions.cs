/*
 * Runs a caller-supplied action once per pixel, either over two bitmaps of equal size or over an
 * array of bitmaps of equal size, sequentially or with Parallel.For. Each pass checks its
 * arguments and creates a moment object that holds the bitmaps. For each linear index it then
 * calls SelectPixel to turn the index into X and Y, and invokes the action, which reads and writes
 * pixels through the moment. The moment's position is mutable state. The sequential loops
 * therefore reuse one instance, while the parallel versions give each worker its own.
 */
using System;
using System.Threading.Tasks;
using FenraNix.Utils;

namespace FenraNix.Drawing
{
    public static class BitmapProcessExtensions
    {
        #region MomentProcess (two bitmaps)

        /// <summary>
        /// Visits indices 0 to PixelCount-1 of bitmapA in order and reuses a single moment, so an
        /// action that keeps a reference to it will see later positions, not the one it was called
        /// with.
        /// </summary>
        public static void MomentProcess<T>(this Bitmap<T> bitmapA, Bitmap<T> bitmapB, Action<DoubleBitmapProcessMoment<T>> processAction) where T : unmanaged
        {
            MomentProcessCheckArguments(bitmapA, bitmapB, processAction);

            var time = new DoubleBitmapProcessMoment<T>(bitmapA, bitmapB);
            var count = bitmapA.PixelCount;

            for (var i = 0; i < count; i++)
            {
                time.SelectPixel(i);
                processAction(time);
            }
        }
        public static void MomentProcessParallel<T>(this Bitmap<T> bitmapA, Bitmap<T> bitmapB, Action<DoubleBitmapProcessMoment<T>> processAction) where T : unmanaged
        {
            MomentProcessCheckArguments(bitmapA, bitmapB, processAction);

            // The localInit delegate creates one moment per worker, so concurrent SelectPixel
            // calls never overwrite each other's coordinates, and the empty localFinally has
            // nothing to release; pixels run in no fixed order and the action may run on several
            // threads at once.
            Parallel.For(0, bitmapA.PixelCount,
                () => new DoubleBitmapProcessMoment<T>(bitmapA, bitmapB),
                (i, state, time) =>
                {
                    time.SelectPixel(i);
                    processAction(time);
                    return time;
                },
                x => { }
            );
        }

        private static void MomentProcessCheckArguments<T>(Bitmap<T> bitmapA, Bitmap<T> bitmapB, Action<DoubleBitmapProcessMoment<T>> processAction) where T : unmanaged
        {
            Guard.ArgumentNotNull(bitmapA, nameof(bitmapA));
            Guard.ArgumentNotNull(bitmapB, nameof(bitmapB));
            Guard.ArgumentNotNull(processAction, nameof(processAction));

            // Width and height are compared separately, so a 4x6 and a 6x4 bitmap are rejected
            // even though their pixel counts match; this matters because the moment maps indices
            // with bitmapA's width for both bitmaps.
            if (bitmapA.Width != bitmapB.Width || bitmapA.Height != bitmapB.Height)
                throw new ArgumentException("Bitmaps sizes are not equal.", nameof(bitmapB));
        }

        #endregion

        #region MomentProcess (bitmap list)

        public static void MomentProcess<T>(Bitmap<T>[] bitmaps, Action<BitmapCollectionProcessMoment<T>> processAction) where T : unmanaged
        {
            if (!MomentProcessCheckArguments(bitmaps, processAction))
                return;

            var time = new BitmapCollectionProcessMoment<T>(bitmaps);
            // The first bitmap's pixel count serves for all of them, which the size check makes
            // valid.
            var count = bitmaps[0].PixelCount;

            for (var i = 0; i < count; i++)
            {
                time.SelectPixel(i);
                processAction(time);
            }
        }
        public static void MomentProcessParallel<T>(Bitmap<T>[] bitmaps, Action<BitmapCollectionProcessMoment<T>> processAction) where T : unmanaged
        {
            if (!MomentProcessCheckArguments(bitmaps, processAction))
                return;

            Parallel.For(0, bitmaps[0].PixelCount,
                () => new BitmapCollectionProcessMoment<T>(bitmaps),
                (i, state, time) =>
                {
                    time.SelectPixel(i);
                    processAction(time);
                    return time;
                },
                x => { }
            );
        }

        /// <summary>
        /// Returns false for an empty array so the callers return without calling the action; null
        /// elements are checked only once the array is known to be non-empty, and every later
        /// bitmap is compared against the first.
        /// </summary>
        private static bool MomentProcessCheckArguments<T>(Bitmap<T>[] bitmaps, Action<BitmapCollectionProcessMoment<T>> processAction) where T : unmanaged
        {
            Guard.ArgumentNotNull(bitmaps, nameof(bitmaps));
            Guard.ArgumentNotNull(processAction, nameof(processAction));

            if (bitmaps.Length == 0)
                return false;

            Guard.ArgumentNotNullWithNotNullItems(bitmaps, nameof(bitmaps));

            for (var i = 1; i < bitmaps.Length; i++)
                if (bitmaps[0].Width != bitmaps[i].Width || bitmaps[0].Height != bitmaps[i].Height)
                    throw new ArgumentException("Bitmaps sizes are not equal.", nameof(bitmaps));

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Cursor over one pixel position shared by two bitmaps; A and B read or write the pixel at (X,
    /// Y) in bitmapA and bitmapB respectively.
    /// </summary>
    public class DoubleBitmapProcessMoment<T> where T : unmanaged
    {
        private readonly Bitmap<T> m_bitmapA;
        private readonly Bitmap<T> m_bitmapB;

        private int m_index;
        private int m_x;
        private int m_y;

        public T A
        {
            get { return m_bitmapA.GetPixelUnsafe(m_x, m_y); }
            set { m_bitmapA.SetPixelUnsafe(m_x, m_y, value); }
        }
        public T B
        {
            get { return m_bitmapB.GetPixelUnsafe(m_x, m_y); }
            set { m_bitmapB.SetPixelUnsafe(m_x, m_y, value); }
        }
        public int X => m_x;
        public int Y => m_y;
        public int Index => m_index;

        internal DoubleBitmapProcessMoment(Bitmap<T> bitmapA, Bitmap<T> bitmapB)
        {
            m_bitmapA = bitmapA;
            m_bitmapB = bitmapB;
        }

        /// <summary>
        /// Splits a row-major linear index using the first bitmap's width: with width 4, index 9
        /// gives X = 9 % 4 = 1 and Y = 9 / 4 = 2.
        /// </summary>
        internal void SelectPixel(int index)
        {
            m_index = index;
            m_x = index % m_bitmapA.Width;
            m_y = index / m_bitmapA.Width;
        }
    }
    /// <summary>
    /// The same cursor over any number of bitmaps, holding the caller's array itself; the indexer
    /// picks a bitmap by its array position, so moment[2] is the pixel at (X, Y) of bitmaps[2].
    /// </summary>
    public class BitmapCollectionProcessMoment<T> where T : unmanaged
    {
        private readonly Bitmap<T>[] m_bitmaps;

        private int m_index;
        private int m_x;
        private int m_y;

        public int X => m_x;
        public int Y => m_y;
        public int Index => m_index;

        public T this[int bitmapIndex]
        {
            get { return m_bitmaps[bitmapIndex].GetPixelUnsafe(m_x, m_y); }
            set { m_bitmaps[bitmapIndex].SetPixelUnsafe(m_x, m_y, value); }
        }

        internal BitmapCollectionProcessMoment(Bitmap<T>[] bitmaps)
        {
            m_bitmaps = bitmaps;
        }

        /// <summary>
        /// Uses bitmaps[0].Width for every bitmap, which relies on the size check having found all
        /// widths equal.
        /// </summary>
        internal void SelectPixel(int index)
        {
            m_index = index;
            m_x = index % m_bitmaps[0].Width;
            m_y = index / m_bitmaps[0].Width;
        }
    }
}
