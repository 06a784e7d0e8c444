/*
 * Reads and sets single bits of int and byte flags, with the byte forms widening to int; In
 * forwards a membership test to Zalledor.
 */
namespace VPhone.Framework.Extensions
{
    public static class FlagExtensions
    {
        public static bool FlagGetBit(this int flag, int bit) => (flag & (1 << bit)) != 0;

        /// <summary>
        /// Bits count from 0 at the lowest; for example, 0b0101 with bit 1 set to true gives
        /// 0b0111.
        /// </summary>
        public static int FlagSetBit(this int flag, int bit, bool value) => value ? flag | (1 << bit) : flag & ~(1 << bit);

        public static bool FlagGetBit(this byte flag, int bit) => ((int)flag).FlagGetBit(bit);

        public static byte FlagSetBit(this byte flag, int bit, bool value) => (byte)((int)flag).FlagSetBit(bit, value);

        public static bool In<T>(this T value, params T[] values) => Zalledor.ObjectExtensions.In(value, values);
    }
}
