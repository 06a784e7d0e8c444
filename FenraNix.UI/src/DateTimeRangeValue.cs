/*
 * Holds a start and end as an immutable pair compared by value, plus NamedValue, which pairs a
 * value with the display name that ToString returns.
 */
using System;

namespace FenraNix.UI
{
    public readonly struct DateTimeRangeValue : IEquatable<DateTimeRangeValue>
    {
        public DateTime Start { get; }
        public DateTime End { get; }

        public DateTimeRangeValue(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Negative when End is before Start, since the constructor does not order the two.
        /// </summary>
        public TimeSpan Duration => End - Start;

        public bool Equals(DateTimeRangeValue other) => Start == other.Start && End == other.End;
        public override bool Equals(object obj) => obj is DateTimeRangeValue other && Equals(other);
        /// <summary>
        /// Multiplication binds tighter than XOR, so this is (Start hash * 397) ^ End hash; swapped
        /// Start and End then usually hash differently.
        /// </summary>
        public override int GetHashCode() => Start.GetHashCode() * 397 ^ End.GetHashCode();

        public static bool operator ==(DateTimeRangeValue left, DateTimeRangeValue right) => left.Equals(right);
        public static bool operator !=(DateTimeRangeValue left, DateTimeRangeValue right) => !left.Equals(right);
    }

    /// <summary>
    /// A value with the name it is shown under.
    /// </summary>
    public class NamedValue<T>
    {
        public T Value { get; }
        public string Name { get; }

        public NamedValue(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public override string ToString() => Name;

        /// <summary>
        /// Reads Value directly, so a null NamedValue throws NullReferenceException.
        /// </summary>
        public static explicit operator T(NamedValue<T> value) => value.Value;
    }
}
