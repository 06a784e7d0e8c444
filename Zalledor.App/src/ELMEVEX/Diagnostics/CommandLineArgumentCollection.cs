using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Zalledor;

namespace ELMEVEX.Diagnostics
{
  /// <summary>
  /// Collection for command line arguments.
  /// </summary>
  public class CommandLineArgumentCollection : IEnumerable<KeyValuePair<string, string>>
  {
    private readonly List<KeyValuePair<string, string>> m_paramsValues = new List<KeyValuePair<string, string>>();

    #region Properties

    /// <summary>
    /// Gets the number of command line argumetns contained in <see cref="CommandLineArgumentCollection"/>. 
    /// </summary>
    /// <value>The number of elements contained in the <see cref="CommandLineArgumentCollection"/>.</value>
    public int Count => m_paramsValues.Count;

    /// <summary>
    /// Gets an array containing the keys of the command line arguments in the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    public string[] Names => m_paramsValues.Select(i => i.Key).ToArray();

    /// <summary>
    /// Gets or sets element at the specified index.
    /// </summary>
    /// <param name="index">Index to read or set.</param>
    /// <returns>Element at the specified index.</returns>
    public KeyValuePair<string, string> this[int index]
    {
      get
      {
        AllarenGuard.ArgumentIndexInRange(index, nameof(index), Count);
        return m_paramsValues[index];
      }
      set
      {
        AllarenGuard.ArgumentIndexInRange(index, nameof(index), Count);
        // The setter stores the pair as given, without lower-casing the key or replacing a null
        // value.
        m_paramsValues[index] = value;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineArgumentCollection"/> class.
    /// </summary>
    public CommandLineArgumentCollection()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineArgumentCollection"/> class based on the parameters.
    /// </summary>
    /// <param name="commandLine">The command line as a single string, for example, <c>/?</c>.</param>
    public CommandLineArgumentCollection(string commandLine)
    {
      AllarenGuard.ArgumentNotNull(commandLine, nameof(commandLine));

      ParseFromCommandLine(commandLine);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineArgumentCollection"/> class based on the parameters.
    /// </summary>
    /// <param name="args">An array of command-line arguments.</param>
    /// <param name="parseArgumentsFiles">Flag indicates that arguments from text files should be added.</param>
    public CommandLineArgumentCollection(string[] args, bool parseArgumentsFiles = false)
    {
      AllarenGuard.ArgumentNotNull(args, nameof(args));

      if (!parseArgumentsFiles)
        Parse(args);
      else
      {
        // File references start with '@'; inline arguments are parsed first, so their entries come
        // before entries read from files. A missing file is skipped without error.
        var argsNoFiles = new List<string>();
        var argsFiles = new List<string>();
        for (var a = 0; a < args.Length; a++)
        {
          if (args[a].StartsWith("@"))
            argsFiles.Add(args[a].Substring(1));
          else
            argsNoFiles.Add(args[a]);
        }

        Parse(argsNoFiles.ToArray());
        foreach (var arg in argsFiles)
          if (File.Exists(arg))
            ParseFromFile(arg);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds an argument with the specified key to the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    /// <param name="argumentName">The key of the argument to add.</param>
    public void Add(string argumentName)
    {
      Add(argumentName, null);
    }


    /// <summary>
    /// Adds an argument with the provided key and value to the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    /// <param name="argumentName">The name of the argument to add.</param>
    /// <param name="argumentValue">The value of the argument to add.</param>
    public void Add(string argumentName, string argumentValue)
    {
      AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));

      // Names are stored lower-cased so lookups ignore case; a null value is stored as empty, so a
      // stored value is never null. Duplicate names are kept in insertion order.
      m_paramsValues.Add(new KeyValuePair<string, string>(argumentName.ToLower(), argumentValue ?? string.Empty));
    }

    /// <summary>
    /// Determines whether the <see cref="CommandLineArgumentCollection"/> contains the specified key.
    /// </summary>
    /// <param name="argumentName">The key to locate in the <see cref="CommandLineArgumentCollection"/>.</param>
    /// <returns>true if the <see cref="CommandLineArgumentCollection"/> contains an element with the specified key; otherwise, false.</returns>
    public bool Contains(string argumentName)
    {
      AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      argumentName = argumentName.ToLower();
      return m_paramsValues.Any(x => x.Key == argumentName);
    }

    /// <summary>
    /// Determines whether the <see cref="CommandLineArgumentCollection"/> contains the specified key with not null value.
    /// </summary>
    /// <param name="argumentName">The key to locate in the <see cref="CommandLineArgumentCollection"/>.</param>
    /// <returns>true if the <see cref="CommandLineArgumentCollection"/> contains an element with the specified key with not null value; otherwise, false.</returns>
    public bool ContainsValue(string argumentName)
    {
      // Stored values are never null, so this is true for any present argument, including one with
      // an empty value.
      return GetFirstOrDefault(argumentName) != null;
    }


    /// <summary>
    /// Gets the first command line argument value associated with the specified key. 
    /// </summary>
    /// <param name="argumentName">The key whose first value to get.</param>
    /// <param name="argumentValue">When this method returns, the value associated with the specified key, if the 
    /// key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
    /// <returns>True if the <see cref="CommandLineArgumentCollection" /> contains an element with the specified key; otherwise, false.</returns>
    public bool TryGetFirstValue(string argumentName, out string argumentValue)
    {
      // Returns true for a present argument even when its value is empty.
      argumentValue = GetFirstOrDefault(argumentName);
      return argumentValue != null;
    }

    /// <summary>
    /// Gets the first command line argument value associated with the specified key, if the argument doesn't exist then default value.
    /// </summary>
    /// <param name="argumentName">The key whose first value to get.</param>
    /// <param name="defaultValue">The value to return if the argument doesn't exist.</param>
    public string GetFirstOrDefault(string argumentName, string defaultValue = null)
    {
      // The default applies only when the name is absent, never for an empty value.
      return GetValues(argumentName).FirstOrDefault() ?? defaultValue;
    }

    /// <summary>
    /// Gets command line argument values associated with the specified key. 
    /// </summary>
    /// <param name="argumentName">The key whose values to get.</param>
    /// <returns>An enumerable values collection associated with the specified key.</returns>
    public IEnumerable<string> GetValues(string argumentName)
    {
      // This is an iterator, so the name check and lower-casing run only when enumeration starts,
      // not at the call.
      AllarenGuard.ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      argumentName = argumentName.ToLower();
      foreach (var param in m_paramsValues)
        if (param.Key == argumentName)
          yield return param.Value;
    }

    /// <summary>
    /// Removes arguments at the specified index from the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    /// <param name="index">The zero-based index where arguments should be removed.</param>
    public void RemoveAt(int index)
    {
      AllarenGuard.ArgumentIndexInRange(index, nameof(index), Count);
      m_paramsValues.RemoveAt(index);
    }

    /// <summary>
    /// Removes the argument and all its values with the specified key from the <see cref="CommandLineArgumentCollection"/>.
    /// If the <see cref="CommandLineArgumentCollection"/> does not contain an argument with the specified key, the <see cref="CommandLineArgumentCollection"/> remains unchanged.
    /// </summary>
    /// <param name="argumentName">The key of the arguments to remove.</param>
    /// <returns>true if the element is successfully removed; otherwise, false. This method also returns false if key was not found in the original <see cref="CommandLineArgumentCollection"/>.</returns>
    public bool Remove(string argumentName)
    {
      // Only null is rejected here, unlike Add and Contains, so an empty name simply matches
      // nothing.
      AllarenGuard.ArgumentNotNull(argumentName, nameof(argumentName));
      argumentName = argumentName.ToLower();

      var oldCount = Count;
      // Iterating backwards keeps the remaining indexes valid while items are removed.
      for (var i = m_paramsValues.Count - 1; i >= 0; i--)
        if (m_paramsValues[i].Key == argumentName)
          m_paramsValues.RemoveAt(i);
      // True when at least one entry with the name was removed.
      return oldCount != Count;
    }

    /// <summary>
    /// Removes all elements from the <see cref="CommandLineArgumentCollection"/>. 
    /// </summary>
    public void Clear()
    {
      m_paramsValues.Clear();
    }

    /// <summary>
    /// Parses the arguments from the <paramref name="fileName"/> and adds them to the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    public void ParseFromFile(string fileName)
    {
      AllarenGuard.ArgumentNotNull(fileName, nameof(fileName));

      // Each line is parsed on its own, so quotes never span lines.
      var rows = File.ReadAllLines(fileName);
      foreach (var row in rows)
        ParseFromCommandLine(row);
    }

    /// <summary>
    /// Parses the arguments from the <paramref name="commandLine"/> and adds them to the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    public void ParseFromCommandLine(string commandLine)
    {
      if (string.IsNullOrWhiteSpace(commandLine)) return;

      var ret = new StringBuilder(commandLine);

      var inQuotes = false;
      // Quote handling edits the buffer in place, so every removal adjusts i to keep it on the
      // next unread character. Unquoted whitespace becomes '\n' and is split on below; quoted
      // whitespace stays inside one argument.
      for (var i = 0; i < ret.Length; i++)
      {
        if (ret[i] == '"')
        {
          // An escaped quote keeps the quote character and drops the backslash; it never toggles
          // inQuotes. Example: a\"b becomes a"b as one token.
          if (i > 0 && ret[i - 1] == '\\')
          {
            // Preceded by a backslash; don't count this double-quote, but
            // get rid of the backslash and continue on. Since we've deleted
            // a character, we back our loop counter up one space.
            ret.Remove(--i, 1);
          }
          else if (i + 1 < ret.Length && ret[i + 1] == '"')
          {
            // Is this a doubled double-quote?  If so, then eat one of them.
            // This is for inside quoted strings where we want to 
            // provide a way to embed double-quotes.
            ret.Remove(i, 1);
          }
          else
          {
            // This was a normal quote, get rid of it and flip the inQuotes flag.
            // We also have to back up our loop counter as above.
            ret.Remove(i--, 1);
            inQuotes = !inQuotes;
          }
        }
        else if (!inQuotes && char.IsWhiteSpace(ret[i]))
        {
          // If this is whitespace and we're not in a quoted argument, then it's
          // definitely the end of an argument, so we'll mark it with our special
          // character.
          ret[i] = '\n';
        }
      }

      // Runs of whitespace leave adjacent '\n' marks, and RemoveEmptyEntries drops the empty
      // pieces between them.
      var args = ret.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      Parse(args);
    }

    /// <summary>
    /// Parses arguments with value separated by '=' or ':' and if not that way also accept "-arg1 value1 -arg2 value2"
    /// </summary>
    /// <param name="args">An array of command-line arguments.</param>
    public void Parse(IEnumerable<string> args)
    {
      AllarenGuard.ArgumentNotNull(args, nameof(args));

      // The pattern splits on a leading "-", "--" or "/" and on every '=' or ':'. With a prefix
      // the first part is empty, so "/name:value" gives ["", "name", "value"]. The limit of 3
      // keeps later separators inside the value, so "/path:c:\x" keeps "c:\x" whole.
      var parser = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
      string argSetting = null;

      foreach (var arg in args)
      {
        // A token with no prefix and no separator yields one part and is read as a value. A bare
        // "name=value" without a prefix splits into two parts and becomes a flag named "value".
        var parts = parser.Split(arg, 3);

        switch (parts.Length)
        {
          // Found a value (for the last parameter found (space seperator))
          case 1:
            if (argSetting != null)
            {
              Add(argSetting, parts[0]);
              argSetting = null;
            }
            break;
          // Found arg, using space seperator => look for the value on the next pass
          case 2:
            if (argSetting != null)
              Add(argSetting);
            argSetting = parts[1];
            break;
          // Found a parameter (who can have a value)
          case 3:
            if (argSetting != null)
              Add(argSetting);
            argSetting = parts[1];
            Add(argSetting, parts[2]);
            argSetting = null;
            break;
        }
      }

      // A trailing name with no value is kept as a flag.
      if (argSetting != null)
        Add(argSetting);
    }

    /// <summary>
    /// Gets <see cref="CommandLineArgumentCollection"/> as command line.
    /// </summary>
    public string GetAsCommandLine() => string.Join(" ", m_paramsValues.Select(i => string.IsNullOrEmpty(i.Value) ? $"/{i.Key}" : $"/{i.Key}:{QuoteValue(i.Value)}"));

    private static string QuoteValue(string value)
    {
      // Trailing backslashes go after the closing quote, since a backslash before a quote is read as an escape.
      var trimmed = value.TrimEnd('\\');
      var quoted = trimmed.Length == 0 ? string.Empty : $"\"{trimmed.Replace("\"", "\\\"")}\"";
      return quoted + value.Substring(trimmed.Length);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the <see cref="CommandLineArgumentCollection"/>.
    /// </summary>
    /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1"/> for <see cref="CommandLineArgumentCollection"/>.</returns>
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_paramsValues.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion
  }
}
