/*
 * Parses program arguments into an ordered list of name/value pairs and answers lookups by name.
 * The constructor runs Parse over the array, and Parse feeds every pair it finds through Add, the
 * same method callers use, so stored names are always lowercased and a missing value is stored as
 * an empty string. Lookups lowercase the name they are given and scan the list in order, so with a
 * repeated name the first occurrence wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VPhone.Framework.Diagnostics
{
    /// <summary>
    /// The program's arguments as the app writes them ("/name:value" or "/name"; see the app's
    /// CommandLineArgumentCollection.GetAsCommandLine): names ignore case, a name may repeat.
    /// </summary>
    public class CommandLineArgumentCollection
    {
        /// <summary>
        /// Kept as a list rather than a dictionary so that repeated names and their order survive.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> m_paramsValues = new List<KeyValuePair<string, string>>();

        public CommandLineArgumentCollection(string[] args)
        {
            AllarenGuard.ArgumentNotNull(args, nameof(args));
            Parse(args);
        }

        public void Add(string argumentName, string argumentValue = null)
        {
            AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
            // A null value becomes "", so a bare flag stays distinguishable from a name that never
            // appeared.
            m_paramsValues.Add(new KeyValuePair<string, string>(argumentName.ToLower(), argumentValue ?? string.Empty));
        }

        public bool Contains(string argumentName)
        {
            AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
            argumentName = argumentName.ToLower();
            return m_paramsValues.Any(x => x.Key == argumentName);
        }

        public string GetFirstOrDefault(string argumentName, string defaultValue = null)
        {
            AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
            argumentName = argumentName.ToLower();
            // A bare flag yields "" here, not defaultValue; defaultValue comes back only when the
            // name is absent.
            return m_paramsValues.Where(x => x.Key == argumentName).Select(x => x.Value).FirstOrDefault() ?? defaultValue;
        }

        /// <summary>
        /// "-name", "--name" or "/name", with the value after '=' or ':' or as the next argument;
        /// later separators stay in the value ("/dbhost:host:5432" gives "host:5432").
        /// </summary>
        private void Parse(IEnumerable<string> args)
        {
            var parser = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase);
            // A name seen without a value, waiting for the next argument to supply one.
            string argSetting = null;
            foreach (var arg in args)
            {
                // With the count of 3, a leading prefix leaves an empty first piece: "/name:value"
                // gives ["", "name", "value"], "/name" gives ["", "name"], and a plain word stays
                // whole.
                var parts = parser.Split(arg, 3);
                switch (parts.Length)
                {
                    case 1:
                        // A plain word with no pending name is dropped.
                        if (argSetting != null)
                        {
                            Add(argSetting, parts[0]);
                            argSetting = null;
                        }
                        break;
                    case 2:
                        // A new name ends the pending one, which is stored with an empty value;
                        // ["/v", "--out", "a.txt"] gives ("v", "") and ("out", "a.txt").
                        if (argSetting != null)
                            Add(argSetting);
                        argSetting = parts[1];
                        break;
                    case 3:
                        if (argSetting != null)
                            Add(argSetting);
                        argSetting = parts[1];
                        Add(argSetting, parts[2]);
                        argSetting = null;
                        break;
                }
            }
            if (argSetting != null)
                Add(argSetting);
        }
    }
}
