/*
 * A square grid of -1, 0 and 1 with an odd side, used by the morphology filters. Values are stored
 * row-major, so index y * Size + x holds column x, row y. Both public constructors check the shape
 * and the values. Reverse and Rotate return new elements built through the private copy
 * constructor, and CreateCircle and CreateDiamond build their shapes through the two-dimensional
 * constructor. No public member changes an element after construction.
 */
using System;
using System.Text;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Morphology
{
    public class StructuralElement
    {
        /// <summary>
        /// Row-major values: 0 and 1 are pattern values, and -1 is neutral, which HitAndMiss
        /// ignores.
        /// </summary>
        private readonly Int16[] m_structuralElement;

        public Int32 Radius { get; }
        public Int32 Size { get; }
        public Int32 Count { get; }
        public Boolean HasNeutral { get; }

        public Int16 this[Int32 index] => m_structuralElement[index];
        public Int16 this[Int32 x, Int32 y] => m_structuralElement[y * Size + x];

        private StructuralElement(StructuralElement structuralElement)
        {
            Guard.ArgumentNotNull(structuralElement, "structuralElement");

            m_structuralElement = (Int16[])structuralElement.m_structuralElement.Clone();
            Radius = structuralElement.Radius;
            Size = structuralElement.Size;
            Count = structuralElement.Count;
            HasNeutral = structuralElement.HasNeutral;
        }
        public StructuralElement(Int16[] structuralElement)
        {
            Guard.ArgumentNotNull(structuralElement, "structuralElement");
            Guard.ArgumentIndexInRange(9, "structuralElement", structuralElement.Length + 1);

            Count = structuralElement.Length;
            // For example, 9 values give Size 3 and Radius 1. 12 values also give Size 3, and
            // since 3 * 3 != 12 the constructor throws. 4 values give Size 2, which is even, so it
            // throws.
            Size = (int)Math.Sqrt(Count);
            Radius = Size / 2;

            if (Size % 2 != 1 || Size * Size != Count)
                throw new ArgumentException(string.Empty, "structuralElement");

            m_structuralElement = new Int16[Count];
            for (var i = 0; i < Count; i++)
            {
                var val = structuralElement[i];

                // HasNeutral stays false unless at least one -1 appears.
                if (val == -1)
                    HasNeutral = true;
                else if (val < 0 || val > 1)
                    throw new ArgumentException("structuralElement[i] NOT IN {-1, 0, 1}", "structuralElement");

                m_structuralElement[i] = val;
            }
        }
        public StructuralElement(Int16[,] structuralElement)
        {
            Guard.ArgumentNotNull(structuralElement, "structuralElement");
            Guard.ArgumentIndexInRange(9, "structuralElement", structuralElement.Length + 1);

            // The array must be square with an odd side, and its first index is the column.
            if (structuralElement.GetLength(0) != structuralElement.GetLength(1) || structuralElement.GetLength(0) % 2 != 1)
                throw new ArgumentException(string.Empty, nameof(structuralElement));

            Count = structuralElement.Length;
            Size = structuralElement.GetLength(0);
            Radius = Size / 2;

            m_structuralElement = new Int16[Count];
            for (var i = 0; i < Count; i++)
            {
                // Index i maps to column i % Size and row i / Size, which fills the same row-major
                // layout.
                var val = structuralElement[i % Size, i / Size];

                if (val == -1)
                    HasNeutral = true;
                else if (val < 0 || val > 1)
                    throw new ArgumentException("structuralElement[i] NOT IN {-1, 0, 1}", nameof(structuralElement));

                m_structuralElement[i] = val;
            }
        }


        public Int16[,] ToArray()
        {
            // array[i, j] receives column j, row i, so the first index of the result is the row.
            var array = new Int16[Size, Size];

            for (var i = 0; i < Size; i++)
            {
                for (var j = 0; j < Size; j++)
                    array[i, j] = this[j, i];
            }

            return array;
        }
        public StructuralElement Reverse()
        {
            // Works on a copy and swaps 0 and 1, leaving -1 cells unchanged.
            var structuralElement = new StructuralElement(this);

            for (var i = 0; i < structuralElement.m_structuralElement.Length; i++)
            {
                if (structuralElement.m_structuralElement[i] != -1)
                    structuralElement.m_structuralElement[i] = (Int16)(structuralElement.m_structuralElement[i] == 1 ? 0 : 1);
            }

            return structuralElement;
        }
        public StructuralElement Rotate(Int32 times)
        {
            Guard.ArgumentNonNegative(times, "times");

            var from = this;
            var result = new StructuralElement(from);
            var len = Size - 1;

            // Only times % 4 passes run, so a value of 0 or 4 returns a plain copy and 5 turns
            // once. Each pass rotates the grid a quarter turn clockwise, with rows counted
            // downward: cell (x, y) takes from's cell at column y, row len - x. For Size 3, the
            // bottom-left cell (0, 2) moves to the top-left.
            for (var n = 1; n <= times % 4; n++)
            {
                // Later passes read from a snapshot of result, because rewriting result while
                // reading it would mix old and new cells.
                if (n != 1)
                    from = new StructuralElement(result);

                for (var x = 0; x < Size; x++)
                {
                    for (var y = 0; y < Size; y++)
                        result.m_structuralElement[y * Size + x] = from[y, len - x];
                }
            }

            return result;
        }



        public override string ToString()
        {
            // Prints rows from top to bottom with their values run together, so -1 takes two
            // characters. Every row after the first starts on a new line, and the line before it
            // ends with a space.
            var sb = new StringBuilder();

            for (var i = 0; i < Size; i++)
            {
                if (i > 0)
                {
                    sb.Append(" ");
                    sb.AppendLine();
                }

                for (var j = 0; j < Size; j++)
                    sb.Append(this[j, i]);
            }

            return sb.ToString();
        }

        public static StructuralElement CreateCircle(Int32 radius)
        {
            Guard.ArgumentPositive(radius, "radius");

            // Marks each cell whose offset lies within the radius. Radius 1 gives a 3×3 cross,
            // because the corners have squared distance 2, which exceeds rr = 1.
            var size = radius * 2 + 1;
            var structure = new Int16[size, size];
            var start = -radius;
            var end = radius;
            var rr = radius * radius;

            for (var y = start; y <= end; y++)
            {
                for (var x = start; x <= end; x++)
                {
                    if (x * x + y * y <= rr)
                        structure[x + radius, y + radius] = 1;
                }
            }

            return new StructuralElement(structure);
        }
        public static StructuralElement CreateDiamond(Int32 radius)
        {
            Guard.ArgumentPositive(radius, "radius");

            var size = radius * 2 + 1;
            var result = new Int16[size, size];

            for (var i = 0; i < size; i++)
            {
                // Row widths grow by two down to the middle row and then shrink. Radius 2 gives
                // widths 1, 3, 5, 3, 1, starting at columns 2, 1, 0, 1, 2.
                var lineWidth = i <= radius * 1 ? i * 2 + 1 : (size - i - 1) * 2 + 1;
                var startX = (size - lineWidth) / 2;

                for (var j = startX; j < startX + lineWidth; j++)
                    result[j, i] = 1;
            }

            return new StructuralElement(result);
        }
    }
}
