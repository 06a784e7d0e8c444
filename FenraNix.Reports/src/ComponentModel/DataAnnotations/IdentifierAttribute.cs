/*
 * Accepts strings made only of letters, digits and underscores that don't start with a digit:
 * "_a1" passes, while "1a" and "a-b" fail.
 */
using System.Linq;

namespace FenraNix.ComponentModel.DataAnnotations
{
    class IdentifierAttribute : ValidationAttributeBase
    {
        public bool AllowEmpty { get; set; }

        public override bool IsValid(object value)
        {
            var str = value as string;

            // Non-string values also arrive here, because the as cast yields null.
            if (string.IsNullOrEmpty(str))
                return this.AllowEmpty;

            return
                str.Length > 0 &&
                str.Cast<char>().All(x => char.IsLetterOrDigit(x) || x == '_') &&
                !char.IsDigit(str[0]);
        }
    }
}
