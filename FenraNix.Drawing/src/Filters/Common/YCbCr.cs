/*
 * Converts pixels between RGB and YCbCr, or extracts a single Y, Cb or Cr component, according to
 * a private mode. The mode can be chosen only through the static factory properties, each of which
 * returns a new instance. A plain new YCbCr() converts to YCbCr. Apply switches once on the mode
 * and runs the matching Rgb method on every pixel in parallel.
 */
using System;

namespace FenraNix.Drawing.Filters.Common
{
    public class YCbCr : IFilter<Rgb>
    {
        public static IFilter<Rgb> FromYCbCr => new YCbCr { Part = Mode.FromYCbCr };
        public static IFilter<Rgb> All => new YCbCr { Part = Mode.YCbCr };
        public static IFilter<Rgb> Y => new YCbCr { Part = Mode.Y };
        public static IFilter<Rgb> Cb => new YCbCr { Part = Mode.Cb };
        public static IFilter<Rgb> Cr => new YCbCr { Part = Mode.Cr };

        private Mode Part { get; set; } = Mode.YCbCr;

        public void Apply(Bitmap<Rgb> bitmap)
        {
            switch (Part)
            {
                case Mode.FromYCbCr: bitmap.ProcessParallel(((ref Rgb x) => x.SetToFromYCbCr())); break;
                case Mode.YCbCr: bitmap.ProcessParallel(((ref Rgb x) => x.SetToYCbCr())); break;
                case Mode.Y: bitmap.ProcessParallel(((ref Rgb x) => x.SetToY())); break;
                case Mode.Cb: bitmap.ProcessParallel(((ref Rgb x) => x.SetToCb())); break;
                case Mode.Cr: bitmap.ProcessParallel(((ref Rgb x) => x.SetToCr())); break;
                // Reached only if Part holds a value other than the five named modes.
                default: throw new NotSupportedException();
            }
        }

        private enum Mode
        {
            FromYCbCr,
            YCbCr,
            Y,
            Cb,
            Cr
        }
    }
}
