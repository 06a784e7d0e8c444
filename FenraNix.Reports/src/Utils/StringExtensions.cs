/*
 * Turns free text into identifiers and display labels, transliterates accented and other
 * Latin-script letters to plain letters, counts substrings, formats without throwing, and expands
 * delimited macros in templates. ToIdentifier drops separators, capitalises each word and prefixes
 * an underscore where needed. It then passes the result through ToEnglishString, which asks the
 * ToEnglishCharacter table about each character. ResolveMacro uses IndexOfWithSelfEscape to find
 * delimiters while skipping doubled ones, and hands each macro body to a caller-supplied resolver.
 * The class keeps no state between calls, so the methods can be called in any order.
 */
using System;
using System.Text;

namespace FenraNix.Utils
{
    /// <summary>
    /// Stateless extension methods on string, visible only inside this assembly; every method works
    /// on its arguments alone.
    /// </summary>
    internal static class StringExtensions
    {
        // Identifier

        public static bool IsIdentifier(this string value)
        {
            // Null and empty strings are never identifiers; a whitespace-only string gets past
            // this check but fails the first-character test below.
            if (string.IsNullOrEmpty(value))
                return false;

            // The first character must be a Unicode letter or an underscore, so "_1" and "ñandu"
            // pass while "1a" fails here.
            if (!char.IsLetter(value[0]) && value[0] != '_')
                return false;

            for (int i = 1; i < value.Length; i++)
            {
                // Later characters may also be decimal digits, so "a1_b" is accepted and "a-b" is
                // rejected at the '-'. Only character classes are checked; a reserved word such as
                // "class" passes.
                if (!char.IsLetterOrDigit(value[i]) && value[i] != '_')
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Builds a PascalCase identifier from arbitrary text, for example "crème brûlée" becomes
        /// "CrèmeBrûlée" and then "CremeBrulee" after transliteration. Returns null when nothing
        /// usable is left, so callers must handle null as well as a string.
        /// </summary>
        public static string ToIdentifier(this string value)
        {
            // Null, empty or whitespace-only input gives null instead of an empty identifier.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // The result can only shrink or keep its length before transliteration, so the input
            // length is an upper bound for this buffer.
            var sb = new StringBuilder(value.Length);
            // True when the next kept character begins a new word; it starts true so the very
            // first kept character is capitalised.
            var startChar = true;

            foreach (var c in value)
            {
                // A separator is whitespace or anything that is not a letter, a number or an
                // underscore. Separators are dropped and only mark the next kept character as a
                // word start. char.IsNumber also accepts numeric symbols such as superscript
                // digits, not just 0 to 9.
                if (char.IsWhiteSpace(c) || (!char.IsLetter(c) && !char.IsNumber(c) && c != '_'))
                    startChar = true;
                else
                {
                    var ch = c;
                    // Word starts are uppercased, and characters that are already uppercase stay
                    // uppercase; lowercase letters inside a word keep their case. For example,
                    // "iPhone case" becomes "IPhoneCase". The invariant culture keeps 'i' mapping
                    // to 'I' whatever the current culture is.
                    if (startChar || char.IsUpper(c))
                        ch = char.ToUpperInvariant(ch);

                    sb.Append(ch);
                    // Every kept character ends the word-start state, so only the first character
                    // after a separator gets the forced capital.
                    startChar = false;
                }
            }

            // Input made only of separators, such as "--", reaches this point with nothing
            // appended and yields null.
            if (sb.Length == 0)
                return null;
            // An identifier cannot start with a digit, so one is prefixed with an underscore: "3d
            // model" becomes "3dModel" and then "_3dModel". This test looks at the text before
            // transliteration.
            if (!char.IsLetter(sb[0]) && sb[0] != '_')
                sb.Insert(0, '_');

            // Transliteration runs last, so multi-letter replacements such as "ae" for 'æ' are not
            // affected by the capitalisation pass above.
            return sb.ToString().ToEnglishString();
        }
        /// <summary>
        /// Replaces each character that has an entry in ToEnglishCharacter with its plain-letter
        /// spelling and copies every other character unchanged. Text in scripts without entries
        /// therefore passes through as it is.
        /// </summary>
        public static string ToEnglishString(this string value)
        {
            // Unlike ToIdentifier, this returns the input itself for null, empty or
            // whitespace-only strings instead of returning null.
            if (string.IsNullOrWhiteSpace(value))
                return value;

            // The input length is only the starting capacity; replacements of two or three letters
            // grow the builder as needed.
            var sb = new StringBuilder(value.Length);

            // The loop walks UTF-16 code units, so each half of a surrogate pair is looked up
            // separately; neither half matches an entry, so both are copied unchanged.
            for (int i = 0; i < value.Length; i++)
            {
                var c = value[i];
                // A null result means the character has no mapping, which lets the switch's
                // default case act as the pass-through signal.
                var ret = ToEnglishCharacter(c);

                if (ret != null)
                    sb.Append(ret);
                else
                    sb.Append(c);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Lookup table from one character to its replacement spelling, or null when there is none.
        /// Uppercase inputs map to uppercase output and lowercase inputs to lowercase. Ligatures
        /// and digraph letters expand, for example 'Æ' to "AE" and 'ß' to "ss". C# rejects
        /// duplicate case labels at compile time, so each character can appear at most once, and a
        /// new entry must not repeat an existing one.
        /// </summary>
        private static string ToEnglishCharacter(char c)
        {
            // Uppercase and titlecase entries come first, then small capitals, then lowercase
            // letters, typographic ligatures and subscript letters.
            switch (c)
            {
                case 'Á': return "A";
                case 'Ă': return "A";
                case 'Ắ': return "A";
                case 'Ặ': return "A";
                case 'Ằ': return "A";
                case 'Ẳ': return "A";
                case 'Ẵ': return "A";
                case 'Ǎ': return "A";
                case 'Â': return "A";
                case 'Ấ': return "A";
                case 'Ậ': return "A";
                case 'Ầ': return "A";
                case 'Ẩ': return "A";
                case 'Ẫ': return "A";
                case 'Ä': return "A";
                case 'Ǟ': return "A";
                case 'Ȧ': return "A";
                case 'Ǡ': return "A";
                case 'Ạ': return "A";
                case 'Ȁ': return "A";
                case 'À': return "A";
                case 'Ả': return "A";
                case 'Ȃ': return "A";
                case 'Ā': return "A";
                case 'Ą': return "A";
                case 'Å': return "A";
                case 'Ǻ': return "A";
                case 'Ḁ': return "A";
                case 'Ⱥ': return "A";
                case 'Ã': return "A";
                // Entries for ligature letters return more than one letter, which makes the output
                // longer than the input.
                case 'Ꜳ': return "AA";
                case 'Æ': return "AE";
                case 'Ǽ': return "AE";
                case 'Ǣ': return "AE";
                case 'Ꜵ': return "AO";
                case 'Ꜷ': return "AU";
                case 'Ꜹ': return "AV";
                case 'Ꜻ': return "AV";
                case 'Ꜽ': return "AY";
                case 'Ḃ': return "B";
                case 'Ḅ': return "B";
                case 'Ɓ': return "B";
                case 'Ḇ': return "B";
                case 'Ƀ': return "B";
                case 'Ƃ': return "B";
                case 'Ć': return "C";
                case 'Č': return "C";
                case 'Ç': return "C";
                case 'Ḉ': return "C";
                case 'Ĉ': return "C";
                case 'Ċ': return "C";
                case 'Ƈ': return "C";
                case 'Ȼ': return "C";
                case 'Ď': return "D";
                case 'Ḑ': return "D";
                case 'Ḓ': return "D";
                case 'Ḋ': return "D";
                case 'Ḍ': return "D";
                case 'Ɗ': return "D";
                case 'Ḏ': return "D";
                case 'ǲ': return "D";
                case 'ǅ': return "D";
                case 'Đ': return "D";
                case 'Ƌ': return "D";
                case 'Ǳ': return "DZ";
                case 'Ǆ': return "DZ";
                case 'É': return "E";
                case 'Ĕ': return "E";
                case 'Ě': return "E";
                case 'Ȩ': return "E";
                case 'Ḝ': return "E";
                case 'Ê': return "E";
                case 'Ế': return "E";
                case 'Ệ': return "E";
                case 'Ề': return "E";
                case 'Ể': return "E";
                case 'Ễ': return "E";
                case 'Ḙ': return "E";
                case 'Ë': return "E";
                case 'Ė': return "E";
                case 'Ẹ': return "E";
                case 'Ȅ': return "E";
                case 'È': return "E";
                case 'Ẻ': return "E";
                case 'Ȇ': return "E";
                case 'Ē': return "E";
                case 'Ḗ': return "E";
                case 'Ḕ': return "E";
                case 'Ę': return "E";
                case 'Ɇ': return "E";
                case 'Ẽ': return "E";
                case 'Ḛ': return "E";
                case 'Ꝫ': return "ET";
                case 'Ḟ': return "F";
                case 'Ƒ': return "F";
                case 'Ǵ': return "G";
                case 'Ğ': return "G";
                case 'Ǧ': return "G";
                case 'Ģ': return "G";
                case 'Ĝ': return "G";
                case 'Ġ': return "G";
                case 'Ɠ': return "G";
                case 'Ḡ': return "G";
                case 'Ǥ': return "G";
                case 'Ḫ': return "H";
                case 'Ȟ': return "H";
                case 'Ḩ': return "H";
                case 'Ĥ': return "H";
                case 'Ⱨ': return "H";
                case 'Ḧ': return "H";
                case 'Ḣ': return "H";
                case 'Ḥ': return "H";
                case 'Ħ': return "H";
                case 'Í': return "I";
                case 'Ĭ': return "I";
                case 'Ǐ': return "I";
                case 'Î': return "I";
                case 'Ï': return "I";
                case 'Ḯ': return "I";
                case 'İ': return "I";
                case 'Ị': return "I";
                case 'Ȉ': return "I";
                case 'Ì': return "I";
                case 'Ỉ': return "I";
                case 'Ȋ': return "I";
                case 'Ī': return "I";
                case 'Į': return "I";
                case 'Ɨ': return "I";
                case 'Ĩ': return "I";
                case 'Ḭ': return "I";
                case 'Ꝺ': return "D";
                case 'Ꝼ': return "F";
                case 'Ᵹ': return "G";
                case 'Ꞃ': return "R";
                case 'Ꞅ': return "S";
                case 'Ꞇ': return "T";
                case 'Ꝭ': return "IS";
                case 'Ĵ': return "J";
                case 'Ɉ': return "J";
                case 'Ḱ': return "K";
                case 'Ǩ': return "K";
                case 'Ķ': return "K";
                case 'Ⱪ': return "K";
                case 'Ꝃ': return "K";
                case 'Ḳ': return "K";
                case 'Ƙ': return "K";
                case 'Ḵ': return "K";
                case 'Ꝁ': return "K";
                case 'Ꝅ': return "K";
                case 'Ĺ': return "L";
                case 'Ƚ': return "L";
                case 'Ľ': return "L";
                case 'Ļ': return "L";
                case 'Ḽ': return "L";
                case 'Ḷ': return "L";
                case 'Ḹ': return "L";
                case 'Ⱡ': return "L";
                case 'Ꝉ': return "L";
                case 'Ḻ': return "L";
                case 'Ŀ': return "L";
                case 'Ɫ': return "L";
                case 'ǈ': return "L";
                case 'Ł': return "L";
                case 'Ǉ': return "LJ";
                case 'Ḿ': return "M";
                case 'Ṁ': return "M";
                case 'Ṃ': return "M";
                case 'Ɱ': return "M";
                case 'Ń': return "N";
                case 'Ň': return "N";
                case 'Ņ': return "N";
                case 'Ṋ': return "N";
                case 'Ṅ': return "N";
                case 'Ṇ': return "N";
                case 'Ǹ': return "N";
                case 'Ɲ': return "N";
                case 'Ṉ': return "N";
                case 'Ƞ': return "N";
                case 'ǋ': return "N";
                case 'Ñ': return "N";
                case 'Ǌ': return "NJ";
                case 'Ó': return "O";
                case 'Ŏ': return "O";
                case 'Ǒ': return "O";
                case 'Ô': return "O";
                case 'Ố': return "O";
                case 'Ộ': return "O";
                case 'Ồ': return "O";
                case 'Ổ': return "O";
                case 'Ỗ': return "O";
                case 'Ö': return "O";
                case 'Ȫ': return "O";
                case 'Ȯ': return "O";
                case 'Ȱ': return "O";
                case 'Ọ': return "O";
                case 'Ő': return "O";
                case 'Ȍ': return "O";
                case 'Ò': return "O";
                case 'Ỏ': return "O";
                case 'Ơ': return "O";
                case 'Ớ': return "O";
                case 'Ợ': return "O";
                case 'Ờ': return "O";
                case 'Ở': return "O";
                case 'Ỡ': return "O";
                case 'Ȏ': return "O";
                case 'Ꝋ': return "O";
                case 'Ꝍ': return "O";
                case 'Ō': return "O";
                case 'Ṓ': return "O";
                case 'Ṑ': return "O";
                case 'Ɵ': return "O";
                case 'Ǫ': return "O";
                case 'Ǭ': return "O";
                case 'Ø': return "O";
                case 'Ǿ': return "O";
                case 'Õ': return "O";
                case 'Ṍ': return "O";
                case 'Ṏ': return "O";
                case 'Ȭ': return "O";
                case 'Ƣ': return "OI";
                case 'Ꝏ': return "OO";
                case 'Ɛ': return "E";
                case 'Ɔ': return "O";
                case 'Ȣ': return "OU";
                case 'Ṕ': return "P";
                case 'Ṗ': return "P";
                case 'Ꝓ': return "P";
                case 'Ƥ': return "P";
                case 'Ꝕ': return "P";
                case 'Ᵽ': return "P";
                case 'Ꝑ': return "P";
                case 'Ꝙ': return "Q";
                case 'Ꝗ': return "Q";
                case 'Ŕ': return "R";
                case 'Ř': return "R";
                case 'Ŗ': return "R";
                case 'Ṙ': return "R";
                case 'Ṛ': return "R";
                case 'Ṝ': return "R";
                case 'Ȑ': return "R";
                case 'Ȓ': return "R";
                case 'Ṟ': return "R";
                case 'Ɍ': return "R";
                case 'Ɽ': return "R";
                case 'Ꜿ': return "C";
                case 'Ǝ': return "E";
                case 'Ś': return "S";
                case 'Ṥ': return "S";
                case 'Š': return "S";
                case 'Ṧ': return "S";
                case 'Ş': return "S";
                case 'Ŝ': return "S";
                case 'Ș': return "S";
                case 'Ṡ': return "S";
                case 'Ṣ': return "S";
                case 'Ṩ': return "S";
                case 'ẞ': return "SS";
                case 'Ť': return "T";
                case 'Ţ': return "T";
                case 'Ṱ': return "T";
                case 'Ț': return "T";
                case 'Ⱦ': return "T";
                case 'Ṫ': return "T";
                case 'Ṭ': return "T";
                case 'Ƭ': return "T";
                case 'Ṯ': return "T";
                case 'Ʈ': return "T";
                case 'Ŧ': return "T";
                case 'Ɐ': return "A";
                case 'Ꞁ': return "L";
                case 'Ɯ': return "M";
                case 'Ʌ': return "V";
                case 'Ꜩ': return "TZ";
                case 'Ú': return "U";
                case 'Ŭ': return "U";
                case 'Ǔ': return "U";
                case 'Û': return "U";
                case 'Ṷ': return "U";
                case 'Ü': return "U";
                case 'Ǘ': return "U";
                case 'Ǚ': return "U";
                case 'Ǜ': return "U";
                case 'Ǖ': return "U";
                case 'Ṳ': return "U";
                case 'Ụ': return "U";
                case 'Ű': return "U";
                case 'Ȕ': return "U";
                case 'Ù': return "U";
                case 'Ủ': return "U";
                case 'Ư': return "U";
                case 'Ứ': return "U";
                case 'Ự': return "U";
                case 'Ừ': return "U";
                case 'Ử': return "U";
                case 'Ữ': return "U";
                case 'Ȗ': return "U";
                case 'Ū': return "U";
                case 'Ṻ': return "U";
                case 'Ų': return "U";
                case 'Ů': return "U";
                case 'Ũ': return "U";
                case 'Ṹ': return "U";
                case 'Ṵ': return "U";
                case 'Ꝟ': return "V";
                case 'Ṿ': return "V";
                case 'Ʋ': return "V";
                case 'Ṽ': return "V";
                case 'Ꝡ': return "VY";
                case 'Ẃ': return "W";
                case 'Ŵ': return "W";
                case 'Ẅ': return "W";
                case 'Ẇ': return "W";
                case 'Ẉ': return "W";
                case 'Ẁ': return "W";
                case 'Ⱳ': return "W";
                case 'Ẍ': return "X";
                case 'Ẋ': return "X";
                case 'Ý': return "Y";
                case 'Ŷ': return "Y";
                case 'Ÿ': return "Y";
                case 'Ẏ': return "Y";
                case 'Ỵ': return "Y";
                case 'Ỳ': return "Y";
                case 'Ƴ': return "Y";
                case 'Ỷ': return "Y";
                case 'Ỿ': return "Y";
                case 'Ȳ': return "Y";
                case 'Ɏ': return "Y";
                case 'Ỹ': return "Y";
                case 'Ź': return "Z";
                case 'Ž': return "Z";
                case 'Ẑ': return "Z";
                case 'Ⱬ': return "Z";
                case 'Ż': return "Z";
                case 'Ẓ': return "Z";
                case 'Ȥ': return "Z";
                case 'Ẕ': return "Z";
                case 'Ƶ': return "Z";
                case 'Ĳ': return "IJ";
                case 'Œ': return "OE";
                // Small-capital and similar letter forms are mapped to uppercase letters, for
                // example 'ᴀ' to "A", even though they look like lowercase letters.
                case 'ᴀ': return "A";
                case 'ᴁ': return "AE";
                case 'ʙ': return "B";
                case 'ᴃ': return "B";
                case 'ᴄ': return "C";
                case 'ᴅ': return "D";
                case 'ᴇ': return "E";
                case 'ꜰ': return "F";
                case 'ɢ': return "G";
                case 'ʛ': return "G";
                case 'ʜ': return "H";
                case 'ɪ': return "I";
                case 'ʁ': return "R";
                case 'ᴊ': return "J";
                case 'ᴋ': return "K";
                case 'ʟ': return "L";
                case 'ᴌ': return "L";
                case 'ᴍ': return "M";
                case 'ɴ': return "N";
                case 'ᴏ': return "O";
                case 'ɶ': return "OE";
                case 'ᴐ': return "O";
                case 'ᴕ': return "OU";
                case 'ᴘ': return "P";
                case 'ʀ': return "R";
                case 'ᴎ': return "N";
                case 'ᴙ': return "R";
                case 'ꜱ': return "S";
                case 'ᴛ': return "T";
                case 'ⱻ': return "E";
                case 'ᴚ': return "R";
                case 'ᴜ': return "U";
                case 'ᴠ': return "V";
                case 'ᴡ': return "W";
                case 'ʏ': return "Y";
                case 'ᴢ': return "Z";
                // From here the entries are lowercase forms and return lowercase letters, so case
                // survives transliteration.
                case 'á': return "a";
                case 'ă': return "a";
                case 'ắ': return "a";
                case 'ặ': return "a";
                case 'ằ': return "a";
                case 'ẳ': return "a";
                case 'ẵ': return "a";
                case 'ǎ': return "a";
                case 'â': return "a";
                case 'ấ': return "a";
                case 'ậ': return "a";
                case 'ầ': return "a";
                case 'ẩ': return "a";
                case 'ẫ': return "a";
                case 'ä': return "a";
                case 'ǟ': return "a";
                case 'ȧ': return "a";
                case 'ǡ': return "a";
                case 'ạ': return "a";
                case 'ȁ': return "a";
                case 'à': return "a";
                case 'ả': return "a";
                case 'ȃ': return "a";
                case 'ā': return "a";
                case 'ą': return "a";
                case 'ᶏ': return "a";
                case 'ẚ': return "a";
                case 'å': return "a";
                case 'ǻ': return "a";
                case 'ḁ': return "a";
                case 'ⱥ': return "a";
                case 'ã': return "a";
                case 'ꜳ': return "aa";
                case 'æ': return "ae";
                case 'ǽ': return "ae";
                case 'ǣ': return "ae";
                case 'ꜵ': return "ao";
                case 'ꜷ': return "au";
                case 'ꜹ': return "av";
                case 'ꜻ': return "av";
                case 'ꜽ': return "ay";
                case 'ḃ': return "b";
                case 'ḅ': return "b";
                case 'ɓ': return "b";
                case 'ḇ': return "b";
                case 'ᵬ': return "b";
                case 'ᶀ': return "b";
                case 'ƀ': return "b";
                case 'ƃ': return "b";
                case 'ɵ': return "o";
                case 'ć': return "c";
                case 'č': return "c";
                case 'ç': return "c";
                case 'ḉ': return "c";
                case 'ĉ': return "c";
                case 'ɕ': return "c";
                case 'ċ': return "c";
                case 'ƈ': return "c";
                case 'ȼ': return "c";
                case 'ď': return "d";
                case 'ḑ': return "d";
                case 'ḓ': return "d";
                case 'ȡ': return "d";
                case 'ḋ': return "d";
                case 'ḍ': return "d";
                case 'ɗ': return "d";
                case 'ᶑ': return "d";
                case 'ḏ': return "d";
                case 'ᵭ': return "d";
                case 'ᶁ': return "d";
                case 'đ': return "d";
                case 'ɖ': return "d";
                case 'ƌ': return "d";
                case 'ı': return "i";
                case 'ȷ': return "j";
                case 'ɟ': return "j";
                case 'ʄ': return "j";
                case 'ǳ': return "dz";
                case 'ǆ': return "dz";
                case 'é': return "e";
                case 'ĕ': return "e";
                case 'ě': return "e";
                case 'ȩ': return "e";
                case 'ḝ': return "e";
                case 'ê': return "e";
                case 'ế': return "e";
                case 'ệ': return "e";
                case 'ề': return "e";
                case 'ể': return "e";
                case 'ễ': return "e";
                case 'ḙ': return "e";
                case 'ë': return "e";
                case 'ė': return "e";
                case 'ẹ': return "e";
                case 'ȅ': return "e";
                case 'è': return "e";
                case 'ẻ': return "e";
                case 'ȇ': return "e";
                case 'ē': return "e";
                case 'ḗ': return "e";
                case 'ḕ': return "e";
                case 'ⱸ': return "e";
                case 'ę': return "e";
                case 'ᶒ': return "e";
                case 'ɇ': return "e";
                case 'ẽ': return "e";
                case 'ḛ': return "e";
                case 'ꝫ': return "et";
                case 'ḟ': return "f";
                case 'ƒ': return "f";
                case 'ᵮ': return "f";
                case 'ᶂ': return "f";
                case 'ǵ': return "g";
                case 'ğ': return "g";
                case 'ǧ': return "g";
                case 'ģ': return "g";
                case 'ĝ': return "g";
                case 'ġ': return "g";
                case 'ɠ': return "g";
                case 'ḡ': return "g";
                case 'ᶃ': return "g";
                case 'ǥ': return "g";
                case 'ḫ': return "h";
                case 'ȟ': return "h";
                case 'ḩ': return "h";
                case 'ĥ': return "h";
                case 'ⱨ': return "h";
                case 'ḧ': return "h";
                case 'ḣ': return "h";
                case 'ḥ': return "h";
                case 'ɦ': return "h";
                case 'ẖ': return "h";
                case 'ħ': return "h";
                case 'ƕ': return "hv";
                case 'í': return "i";
                case 'ĭ': return "i";
                case 'ǐ': return "i";
                case 'î': return "i";
                case 'ï': return "i";
                case 'ḯ': return "i";
                case 'ị': return "i";
                case 'ȉ': return "i";
                case 'ì': return "i";
                case 'ỉ': return "i";
                case 'ȋ': return "i";
                case 'ī': return "i";
                case 'į': return "i";
                case 'ᶖ': return "i";
                case 'ɨ': return "i";
                case 'ĩ': return "i";
                case 'ḭ': return "i";
                case 'ꝺ': return "d";
                case 'ꝼ': return "f";
                case 'ᵹ': return "g";
                case 'ꞃ': return "r";
                case 'ꞅ': return "s";
                case 'ꞇ': return "t";
                case 'ꝭ': return "is";
                case 'ǰ': return "j";
                case 'ĵ': return "j";
                case 'ʝ': return "j";
                case 'ɉ': return "j";
                case 'ḱ': return "k";
                case 'ǩ': return "k";
                case 'ķ': return "k";
                case 'ⱪ': return "k";
                case 'ꝃ': return "k";
                case 'ḳ': return "k";
                case 'ƙ': return "k";
                case 'ḵ': return "k";
                case 'ᶄ': return "k";
                case 'ꝁ': return "k";
                case 'ꝅ': return "k";
                case 'ĺ': return "l";
                case 'ƚ': return "l";
                case 'ɬ': return "l";
                case 'ľ': return "l";
                case 'ļ': return "l";
                case 'ḽ': return "l";
                case 'ȴ': return "l";
                case 'ḷ': return "l";
                case 'ḹ': return "l";
                case 'ⱡ': return "l";
                case 'ꝉ': return "l";
                case 'ḻ': return "l";
                case 'ŀ': return "l";
                case 'ɫ': return "l";
                case 'ᶅ': return "l";
                case 'ɭ': return "l";
                case 'ł': return "l";
                case 'ǉ': return "lj";
                case 'ſ': return "s";
                case 'ẜ': return "s";
                case 'ẛ': return "s";
                case 'ẝ': return "s";
                case 'ḿ': return "m";
                case 'ṁ': return "m";
                case 'ṃ': return "m";
                case 'ɱ': return "m";
                case 'ᵯ': return "m";
                case 'ᶆ': return "m";
                case 'ń': return "n";
                case 'ň': return "n";
                case 'ņ': return "n";
                case 'ṋ': return "n";
                case 'ȵ': return "n";
                case 'ṅ': return "n";
                case 'ṇ': return "n";
                case 'ǹ': return "n";
                case 'ɲ': return "n";
                case 'ṉ': return "n";
                case 'ƞ': return "n";
                case 'ᵰ': return "n";
                case 'ᶇ': return "n";
                case 'ɳ': return "n";
                case 'ñ': return "n";
                case 'ǌ': return "nj";
                case 'ó': return "o";
                case 'ŏ': return "o";
                case 'ǒ': return "o";
                case 'ô': return "o";
                case 'ố': return "o";
                case 'ộ': return "o";
                case 'ồ': return "o";
                case 'ổ': return "o";
                case 'ỗ': return "o";
                case 'ö': return "o";
                case 'ȫ': return "o";
                case 'ȯ': return "o";
                case 'ȱ': return "o";
                case 'ọ': return "o";
                case 'ő': return "o";
                case 'ȍ': return "o";
                case 'ò': return "o";
                case 'ỏ': return "o";
                case 'ơ': return "o";
                case 'ớ': return "o";
                case 'ợ': return "o";
                case 'ờ': return "o";
                case 'ở': return "o";
                case 'ỡ': return "o";
                case 'ȏ': return "o";
                case 'ꝋ': return "o";
                case 'ꝍ': return "o";
                case 'ⱺ': return "o";
                case 'ō': return "o";
                case 'ṓ': return "o";
                case 'ṑ': return "o";
                case 'ǫ': return "o";
                case 'ǭ': return "o";
                case 'ø': return "o";
                case 'ǿ': return "o";
                case 'õ': return "o";
                case 'ṍ': return "o";
                case 'ṏ': return "o";
                case 'ȭ': return "o";
                case 'ƣ': return "oi";
                case 'ꝏ': return "oo";
                case 'ɛ': return "e";
                case 'ᶓ': return "e";
                case 'ɔ': return "o";
                case 'ᶗ': return "o";
                case 'ȣ': return "ou";
                case 'ṕ': return "p";
                case 'ṗ': return "p";
                case 'ꝓ': return "p";
                case 'ƥ': return "p";
                case 'ᵱ': return "p";
                case 'ᶈ': return "p";
                case 'ꝕ': return "p";
                case 'ᵽ': return "p";
                case 'ꝑ': return "p";
                case 'ꝙ': return "q";
                case 'ʠ': return "q";
                case 'ɋ': return "q";
                case 'ꝗ': return "q";
                case 'ŕ': return "r";
                case 'ř': return "r";
                case 'ŗ': return "r";
                case 'ṙ': return "r";
                case 'ṛ': return "r";
                case 'ṝ': return "r";
                case 'ȑ': return "r";
                case 'ɾ': return "r";
                case 'ᵳ': return "r";
                case 'ȓ': return "r";
                case 'ṟ': return "r";
                case 'ɼ': return "r";
                case 'ᵲ': return "r";
                case 'ᶉ': return "r";
                case 'ɍ': return "r";
                case 'ɽ': return "r";
                case 'ↄ': return "c";
                case 'ꜿ': return "c";
                case 'ɘ': return "e";
                case 'ɿ': return "r";
                case 'ś': return "s";
                case 'ṥ': return "s";
                case 'š': return "s";
                case 'ṧ': return "s";
                case 'ş': return "s";
                case 'ŝ': return "s";
                case 'ș': return "s";
                case 'ṡ': return "s";
                case 'ṣ': return "s";
                case 'ṩ': return "s";
                case 'ʂ': return "s";
                case 'ᵴ': return "s";
                case 'ᶊ': return "s";
                case 'ȿ': return "s";
                case 'ɡ': return "g";
                case 'ß': return "ss";
                case 'ᴑ': return "o";
                case 'ᴓ': return "o";
                case 'ᴝ': return "u";
                case 'ť': return "t";
                case 'ţ': return "t";
                case 'ṱ': return "t";
                case 'ț': return "t";
                case 'ȶ': return "t";
                case 'ẗ': return "t";
                case 'ⱦ': return "t";
                case 'ṫ': return "t";
                case 'ṭ': return "t";
                case 'ƭ': return "t";
                case 'ṯ': return "t";
                case 'ᵵ': return "t";
                case 'ƫ': return "t";
                case 'ʈ': return "t";
                case 'ŧ': return "t";
                case 'ᵺ': return "th";
                case 'ɐ': return "a";
                case 'ᴂ': return "ae";
                case 'ǝ': return "e";
                case 'ᵷ': return "g";
                case 'ɥ': return "h";
                case 'ʮ': return "h";
                case 'ʯ': return "h";
                case 'ᴉ': return "i";
                case 'ʞ': return "k";
                case 'ꞁ': return "l";
                case 'ɯ': return "m";
                case 'ɰ': return "m";
                case 'ᴔ': return "oe";
                case 'ɹ': return "r";
                case 'ɻ': return "r";
                case 'ɺ': return "r";
                case 'ⱹ': return "r";
                case 'ʇ': return "t";
                case 'ʌ': return "v";
                case 'ʍ': return "w";
                case 'ʎ': return "y";
                case 'ꜩ': return "tz";
                case 'ú': return "u";
                case 'ŭ': return "u";
                case 'ǔ': return "u";
                case 'û': return "u";
                case 'ṷ': return "u";
                case 'ü': return "u";
                case 'ǘ': return "u";
                case 'ǚ': return "u";
                case 'ǜ': return "u";
                case 'ǖ': return "u";
                case 'ṳ': return "u";
                case 'ụ': return "u";
                case 'ű': return "u";
                case 'ȕ': return "u";
                case 'ù': return "u";
                case 'ủ': return "u";
                case 'ư': return "u";
                case 'ứ': return "u";
                case 'ự': return "u";
                case 'ừ': return "u";
                case 'ử': return "u";
                case 'ữ': return "u";
                case 'ȗ': return "u";
                case 'ū': return "u";
                case 'ṻ': return "u";
                case 'ų': return "u";
                case 'ᶙ': return "u";
                case 'ů': return "u";
                case 'ũ': return "u";
                case 'ṹ': return "u";
                case 'ṵ': return "u";
                case 'ᵫ': return "ue";
                case 'ꝸ': return "um";
                case 'ⱴ': return "v";
                case 'ꝟ': return "v";
                case 'ṿ': return "v";
                case 'ʋ': return "v";
                case 'ᶌ': return "v";
                case 'ⱱ': return "v";
                case 'ṽ': return "v";
                case 'ꝡ': return "vy";
                case 'ẃ': return "w";
                case 'ŵ': return "w";
                case 'ẅ': return "w";
                case 'ẇ': return "w";
                case 'ẉ': return "w";
                case 'ẁ': return "w";
                case 'ⱳ': return "w";
                case 'ẘ': return "w";
                case 'ẍ': return "x";
                case 'ẋ': return "x";
                case 'ᶍ': return "x";
                case 'ý': return "y";
                case 'ŷ': return "y";
                case 'ÿ': return "y";
                case 'ẏ': return "y";
                case 'ỵ': return "y";
                case 'ỳ': return "y";
                case 'ƴ': return "y";
                case 'ỷ': return "y";
                case 'ỿ': return "y";
                case 'ȳ': return "y";
                case 'ẙ': return "y";
                case 'ɏ': return "y";
                case 'ỹ': return "y";
                case 'ź': return "z";
                case 'ž': return "z";
                case 'ẑ': return "z";
                case 'ʑ': return "z";
                case 'ⱬ': return "z";
                case 'ż': return "z";
                case 'ẓ': return "z";
                case 'ȥ': return "z";
                case 'ẕ': return "z";
                case 'ᵶ': return "z";
                case 'ᶎ': return "z";
                case 'ʐ': return "z";
                case 'ƶ': return "z";
                case 'ɀ': return "z";
                // Typographic ligatures expand to two or three letters, for example 'ﬃ' to "ffi".
                case 'ﬀ': return "ff";
                case 'ﬃ': return "ffi";
                case 'ﬄ': return "ffl";
                case 'ﬁ': return "fi";
                case 'ﬂ': return "fl";
                case 'ĳ': return "ij";
                case 'œ': return "oe";
                case 'ﬆ': return "st";
                // Subscript letters map to their ordinary lowercase letter.
                case 'ₐ': return "a";
                case 'ₑ': return "e";
                case 'ᵢ': return "i";
                case 'ⱼ': return "j";
                case 'ₒ': return "o";
                case 'ᵣ': return "r";
                case 'ᵤ': return "u";
                case 'ᵥ': return "v";
                case 'ₓ': return "x";
                // Anything not listed, including plain ASCII, returns null so that ToEnglishString
                // copies it unchanged.
                default: return null;
            }
        }

        /// <summary>
        /// Splits a compact name into words for display by inserting spaces. "OrderID2Total"
        /// becomes "Order ID 2 Total": a space goes before 'I' (after lowercase 'r'), none before
        /// 'D' (after uppercase 'I'), one before '2' (a digit after a non-digit) and one before 'T'
        /// (after a digit). Returns null for null, empty or whitespace-only input.
        /// </summary>
        public static string ToDisplayName(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Extra room for a few inserted spaces; the builder grows if more are needed.
            var sb = new StringBuilder(value.Length + 4);
            // Tracks whether the previous character was uppercase. Starting true stops a space
            // from being added before a leading capital.
            var large = true;
            for (int i = 0; i < value.Length; i++)
            {
                // A space goes before an uppercase letter only when the previous character was not
                // uppercase, so runs of capitals stay together: "HTMLParser" comes back unchanged.
                var uC = char.IsUpper(value[i]);
                // The uppercase rule is tested first; otherwise a digit that follows a non-digit
                // gets a space, so "Page10" becomes "Page 10" while the digits of a number stay
                // together.
                if (uC && !large)
                    sb.Append(' ');
                else if (i > 0 && char.IsDigit(value[i]) && !char.IsDigit(value[i - 1]))
                    sb.Append(' ');

                sb.Append(value[i]);
                // The flag comes from the current character, so digits, spaces and lowercase
                // letters all count as not uppercase. For example, "A1B" becomes "A 1 B".
                large = uC;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts occurrences using ordinal, case-sensitive comparison.
        /// </summary>
        public static int ContainsCount(this string value, string text)
        {
            return ContainsCount(value, text, StringComparison.Ordinal);
        }
        /// <summary>
        /// Counts occurrences, including overlapping ones, because each search resumes one position
        /// after the previous match start: "aaa" contains "aa" twice, at indices 0 and 1. A null
        /// value throws on the first IndexOf call, and so does a null text, from IndexOf's own
        /// argument check.
        /// </summary>
        public static int ContainsCount(this string value, string text, StringComparison comparisonType)
        {
            var count = 0;

            // The i < value.Length test ends the loop for an empty text, which IndexOf matches at
            // every start position; with ordinal comparison, "abc" gives a count of 3. The next
            // search starts at most at value.Length, which IndexOf accepts and answers with -1.
            for (var i = value.IndexOf(text, comparisonType); i != -1 && i < value.Length; i = value.IndexOf(text, i + 1, comparisonType))
                count++;

            return count;
        }

        /// <summary>
        /// Formats like string.Format, but on any exception returns the format string unchanged,
        /// for example "{0} of {1}" with one argument. A null format therefore comes back as null.
        /// Exceptions thrown by an argument's own ToString are swallowed the same way.
        /// </summary>
        public static string ErrorSafeFormat(this string format, params object[] args)
        {
            try
            {
                // The bare catch below also catches the ArgumentNullException from a null format
                // or null argument array.
                return string.Format(format, args);
            }
            catch
            {
                return format;
            }
        }

        /// <summary>
        /// Returns the index of the first occurrence of a character at or after startIndex that is
        /// not doubled; a doubled pair counts as an escaped literal and is skipped whole. With '['
        /// in "a[[b[c" the pair at 1 and 2 is skipped and 4 is returned. In an odd run such as
        /// "[[[" the last one, at index 2, is the match. This is not an extension method and is
        /// called as a static helper.
        /// </summary>
        public static int IndexOfWithSelfEscape(string value, char character, int startIndex)
        {
            while (true)
            {
                // startIndex may equal value.Length, which yields -1. After skipping a pair the
                // new start is index + 2, and since index + 1 is already a valid index, the new
                // start is never past the end.
                var index = value.IndexOf(character, startIndex);
                if (index == -1)
                    return -1;

                // The next character is the same, so we escaped it and search again.
                if (index + 1 < value.Length && value[index + 1] == character)
                    startIndex = index + 2;

                // The last or not escaped character, so we found required index
                else
                    return index;
            }
        }

        /// <summary>
        /// Replaces each macro delimited by the two characters with the resolver's result for the
        /// text between them. "Hello {name}!" with '{' and '}' copies "Hello ", calls the resolver
        /// with "name", appends its result and then copies "!". Doubled delimiters are not macros,
        /// but both characters are copied into the output as they stand.
        /// </summary>
        public static string ResolveMacro(this string template, char macroBeginChar, char macroEndChar, Func<string, string> macroResolver)
        {
            // Without an unescaped begin character, the same template instance is returned and the
            // resolver is never called.
            var start = IndexOfWithSelfEscape(template, macroBeginChar, 0);
            if (start == -1) // No macro
                return template;

            // The template length is only the starting capacity, because resolved values may be
            // longer or shorter than the macros they replace.
            var ret = new StringBuilder(template.Length);
            // The index of the first template character not yet copied to the result; it starts at
            // 0.
            var end = default(int);

            do
            {
                // Copies the literal text between the previous macro, or the template start, and
                // the begin character, without the begin character itself.
                ret.Append(template, end, start - end);
                // The macro body begins right after the begin character.
                end = start + 1;

                // The end character is searched from the start of the body, and doubled end
                // characters are skipped. As a result, "{a}}b}" yields the body "a}}b", with the
                // pair passed to the resolver as written.
                start = IndexOfWithSelfEscape(template, macroEndChar, end);
                // With no closing character, the rest of the template, including the begin
                // character, is copied literally. For "ab{cd", this step appends "{c" from index 2
                // and the final append adds "d", giving "ab{cd".
                if (start == -1)
                {
                    ret.Append(template, end - 1, template.Length - end);
                    // Setting end to the last index leaves exactly one character, the template's
                    // last, for the append after the loop; together with the previous step, this
                    // copies the tail from the begin character onward.
                    end = template.Length - 1;
                    break;
                }

                // The body excludes both delimiters. A begin character inside the body is not
                // special, so "{a{b}" passes "a{b".
                var macro = template.Substring(end, start - end);

                // A null result appends nothing, because StringBuilder ignores null strings.
                // Exceptions from the resolver propagate to the caller.
                ret.Append(macroResolver(macro));
                // Copying resumes after the end character, and the next macro is searched from
                // there.
                end = start + 1;
                start = IndexOfWithSelfEscape(template, macroBeginChar, end);

            } while (start != -1);

            // Copies whatever follows the last macro, or the single last character in the
            // unterminated case.
            ret.Append(template, end, template.Length - end);

            return ret.ToString();
        }
    }
}
