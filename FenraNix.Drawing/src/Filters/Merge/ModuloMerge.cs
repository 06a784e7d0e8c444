/*
 * Combines pixel pairs channel by channel with arithmetic that wraps modulo 256 instead of
 * saturating.
 */
namespace FenraNix.Drawing.Filters.Merge
{
    public class ModuloMerge : ModeMergeBitmap
    {
        protected override Rgb Addition(Rgb a, Rgb b)
        {
            // For example, 200 + 100 gives 300 % 256 = 44.
            return new Rgb((byte)((a.Red + b.Red) % 256), (byte)((a.Green + b.Green) % 256), (byte)((a.Blue + b.Blue) % 256));
        }
        protected override Rgb Subtraction(Rgb a, Rgb b)
        {
            // Adding 256 first keeps the remainder non-negative, so 50 − 80 gives 226.
            return new Rgb((byte)((a.Red - b.Red + 256) % 256), (byte)((a.Green - b.Green + 256) % 256), (byte)((a.Blue - b.Blue + 256) % 256));
        }
        protected override Rgb Multiplication(Rgb a, Rgb b)
        {
            return new Rgb((byte)(a.Red * b.Red % 256), (byte)(a.Green * b.Green % 256), (byte)(a.Blue * b.Blue % 256));
        }
        protected override Rgb Division(Rgb a, Rgb b)
        {
            // A channel with a zero divisor yields 255 instead of throwing.
            return new Rgb(
                b.Red != 0 ? (byte)(a.Red / b.Red % 256) : byte.MaxValue,
                b.Green != 0 ? (byte)(a.Green / b.Green % 256) : byte.MaxValue,
                b.Blue != 0 ? (byte)(a.Blue / b.Blue % 256) : byte.MaxValue);
        }
    }
}
