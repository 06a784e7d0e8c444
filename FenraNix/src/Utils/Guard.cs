/*
 * Argument checks that throw ArgumentNullException, ArgumentException or
 * ArgumentOutOfRangeException carrying the parameter name, and return normally when the check
 * passes. The composite checks run the null check first, so a null argument gives
 * ArgumentNullException rather than a NullReferenceException from a later step.
 */
using System;
using System.Collections;

namespace FenraNix.Utils
{
    /// <summary>
    /// Argument checks shared by every FenraNix assembly; each throws the matching argument
    /// exception naming the parameter.
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
        }
        public static void ArgumentNotNullOrEmpty(string value, string argumentName)
        {
            ArgumentNotNull(value, argumentName);
            // Runs after the null check, so value is known to be non-null when Length is read.
            if (value.Length == 0)
                throw new ArgumentException("Value cannot be empty.", argumentName);
        }
        public static void ArgumentNotNullOrEmpty(IEnumerable value, string argumentName)
        {
            ArgumentNotNull(value, argumentName);
            // Starts an enumeration and asks for just one element, so a lazy sequence is not
            // walked to its end.
            if (!value.GetEnumerator().MoveNext())
                throw new ArgumentException("Collection cannot be empty.", argumentName);
        }
        public static void ArgumentNotNullOrWhiteSpace(string value, string argumentName)
        {
            ArgumentNotNull(value, argumentName);
            // IsNullOrWhiteSpace is also true for "", so an empty string is rejected here with
            // this message.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Value cannot be empty or white space.", argumentName);
        }
        public static void ArgumentNotNullWithNotNullItems(IEnumerable value, string argumentName)
        {
            ArgumentNotNull(value, argumentName);
            // Walks the whole sequence; an empty collection passes.
            foreach (var item in value)
            {
                if (item == null)
                    throw new ArgumentException("Collection cannot contain null items.", argumentName);
            }
        }
        public static void ArgumentNotNullOrEmptyWithNotNullItems(IEnumerable value, string argumentName)
        {
            // Emptiness is checked before the items, and each of the two checks enumerates value
            // separately.
            ArgumentNotNullOrEmpty(value, argumentName);
            ArgumentNotNullWithNotNullItems(value, argumentName);
        }

        /// <summary>
        /// A member name starts with a letter or '_' and goes on with letters, digits or '_'.
        /// </summary>
        public static void ArgumentIsValidMemberName(string value, string argumentName)
        {
            // IsValidMemberName does not handle null, so the null check has to come first.
            ArgumentNotNull(value, argumentName);
            if (!IsValidMemberName(value))
                throw new ArgumentException("'" + value + "' is not a valid member name.", argumentName);
        }
        private static bool IsValidMemberName(string value)
        {
            // char.IsLetter and IsLetterOrDigit accept any Unicode letter, not only ASCII. "_x1"
            // passes, while "1a" and "" fail.
            if (value.Length == 0 || !(char.IsLetter(value[0]) || value[0] == '_'))
                return false;

            for (var i = 1; i < value.Length; i++)
            {
                if (!(char.IsLetterOrDigit(value[i]) || value[i] == '_'))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts startIndex &lt;= index &lt; count.
        /// </summary>
        public static void ArgumentIndexInRange(int index, string argumentName, int count, int startIndex = 0)
        {
            // The upper bound is exclusive: index 5 with count 5 throws, and with startIndex 1 an
            // index of 0 throws. If count is not greater than startIndex, every index fails.
            if (index < startIndex || index >= count)
                throw new ArgumentOutOfRangeException(argumentName, index, "Index must be at least " + startIndex + " and less than " + count + ".");
        }
        public static void ArgumentPositive(int value, string argumentName)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException(argumentName, value, "Value must be positive.");
        }
        public static void ArgumentPositive(float value, string argumentName)
        {
            // Written as !(value > 0) so that NaN fails as well, because every comparison with NaN
            // is false.
            if (!(value > 0))
                throw new ArgumentOutOfRangeException(argumentName, value, "Value must be positive.");
        }
        public static void ArgumentNonNegative(int value, string argumentName)
        {
            // Zero passes; only values below zero throw.
            if (value < 0)
                throw new ArgumentOutOfRangeException(argumentName, value, "Value cannot be negative.");
        }

        public static void ArgumentIsType<T>(object value, string argumentName)
        {
            ArgumentIsType(value, argumentName, typeof(T));
        }
        public static void ArgumentIsType(object value, string argumentName, Type type)
        {
            ArgumentNotNull(value, argumentName);
            // IsInstanceOfType also accepts derived types and implemented interfaces. Null has
            // already been rejected with ArgumentNullException.
            if (!type.IsInstanceOfType(value))
                throw new ArgumentException("Value must be of type " + type.FullName + ".", argumentName);
        }
        public static void ArgumentIsEnumType(Type value, string argumentName)
        {
            ArgumentNotNull(value, argumentName);
            if (!value.IsEnum)
                throw new ArgumentException("Type " + value.FullName + " is not an enum type.", argumentName);
        }

        public static void ThrowNotSupportedArgumentValue(object value, string argumentName)
        {
            // Throws unconditionally; it has no check of its own.
            throw new ArgumentOutOfRangeException(argumentName, value, "Value is not supported.");
        }
    }
}
