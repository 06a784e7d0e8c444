using System.Text;

namespace VPhone.Logic
{
    public static class PhoneNumberHelper
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyz";
        private const string LetterDigits = "22233344455566677778889999";

        /// <summary>
        /// Letters become the digits of a phone keypad ("ABC" 2 ... "WXYZ" 9); digits, '+', '*'
        /// and '#' stay; anything else is dropped.
        /// </summary>
        public static string CorrectChars(string text)
        {
            if (text == null)
                return null;
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                var index = Letters.IndexOf(char.ToLowerInvariant(c));
                if (index >= 0)
                    sb.Append(LetterDigits[index]);
                else if (char.IsDigit(c) || c == '+' || c == '*' || c == '#')
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The number trimmed, with 9 digits written in groups of three ("123 456 789").
        /// </summary>
        public static string FormatDisplayNumber(string number)
        {
            if (number == null)
                return null;
            number = number.Trim();
            var digits = number.Replace(" ", "").Replace("-", "");
            if (digits.Length == 9 && long.TryParse(digits, out _))
                return $"{digits.Substring(0, 3)} {digits.Substring(3, 3)} {digits.Substring(6, 3)}";
            return number;
        }
    }
}
