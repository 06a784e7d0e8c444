namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
   /// <summary>
   /// A ratio of two whole numbers, e.g. a currency rate.
   /// </summary>
   public struct Fraction
   {
      public Fraction(long numerator, long denominator)
      {
         Numerator = numerator;
         Denominator = denominator;
      }

      public long Numerator { get; }
      public long Denominator { get; }

      public static implicit operator Fraction(int value)
      {
         return new Fraction(value, 1);
      }
   }
}
