/*
 * Splits an expression string into a flat list of numbers, operators, parentheses and separators
 * that Onp enumerates. Parse feeds characters to AddToWord, which grows the current word while the
 * next character fits its kind and otherwise ends it. ParseToArgument then turns each finished
 * word into a decimal, a marker or an operator looked up by name. After splitting,
 * SimplifyPlusMinus folds unary signs into the number that follows them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace FenraNix.UI.WinForms.Utils
{
  internal class OnpExpression<T> : IEnumerable<object>
  {
    private readonly List<object> m_items = new List<object>();

    public void AddArgument(T value) => m_items.Add(value);
    public void AddArgument(OnpExpressionOperator<T> value) => m_items.Add(value);
    public void AddOpenParenthesis() => m_items.Add(OnpSpecialAgrumentType.OpenParenthesis);
    public void AddCloseParenthesis() => m_items.Add(OnpSpecialAgrumentType.CloseParenthesis);

    /// <summary>
    /// Routes a boxed token to the matching list entry; null is ignored so Parse can pass an empty
    /// last word.
    /// </summary>
    private void AddArgument(object value)
    {
      if (value is null)
        return;

      if (value is T)
        AddArgument((T)value);
      else if (value is OnpExpressionOperator<T>)
        AddArgument((OnpExpressionOperator<T>)value);
      else if (value is OnpSpecialAgrumentType)
        m_items.Add((OnpSpecialAgrumentType)value);
      else
        throw new System.Exception();
    }

    public void SimplifyPlusMinus()
    {
      // Walks backwards so that removing an element does not shift positions still to be visited.
      for (var i = m_items.Count - 1; i > 0; i--)
      {
        if (!(m_items[i] is T))
          continue;

        if (!(m_items[i - 1] is OnpExpressionOperator<T> o))
          continue;

        if (o.Name != "+" && o.Name != "-")
          continue;

        // A sign is unary only at the start, after another operator or after an open parenthesis,
        // e.g. "2 - 3" stays binary while "(-3" becomes the number -3.
        if (i - 2 >= 0 && !(m_items[i - 2] is OnpExpressionOperator<T>) && !m_items[i - 2].Equals(OnpSpecialAgrumentType.OpenParenthesis))
          continue;

        // Negation goes through dynamic because T carries no arithmetic constraint.
        if (o.Name == "-")
          m_items[i] = -((dynamic)m_items[i]);

        m_items.RemoveAt(i - 1);
      }
    }

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public IEnumerator<object> GetEnumerator() => m_items.GetEnumerator();

    #endregion

    public static OnpExpression<T> Parse(string text)
    {
      OnpExpression<T> exp = new OnpExpression<T>();

      var word = "";
      for (var i = 0; i < text.Length; i++)
      {
        // When the character does not extend the word, the word is emitted and the index stepped
        // back, so the same character starts the next word; whitespace then starts nothing.
        if (!AddToWord(ref word, text[i]))
        {
          var arg = ParseToArgument(word);
          // Any unrecognised word aborts the whole parse with null.
          if (arg is null)
            return null;

          exp.AddArgument(arg);
          word = null;
          i--;
        }
      }

      var lastArg = ParseToArgument(word);
      // A trailing unrecognised word fails, and so does empty or all-whitespace text, which yields
      // no tokens.
      if (lastArg is null && (exp.m_items.Count == 0 || !string.IsNullOrEmpty(word)))
        return null;

      exp.AddArgument(lastArg);
      exp.SimplifyPlusMinus();
      return exp;
    }

    private static bool AddToWord(ref string word, char c)
    {
      if (string.IsNullOrEmpty(word))
      {
        if (!char.IsWhiteSpace(c))
          word = c.ToString();
        return true;
      }

      if (char.IsWhiteSpace(c))
        return false;

      // Parentheses and the separator are always one-character words.
      if (word == "(" || word == ")" || word == ";")
        return false;

      var isNumber = word.Contains(".") || word.Contains(",");
      var addDot = c == '.' || c == ',';

      var isText = char.IsLetter(word[0]) || word[0] == '_';
      var addText = char.IsLetter(c) || c == '_';

      var isDigit = char.IsDigit(word[0]);
      var addDigit = char.IsDigit(c);

      // A second decimal mark ends the number, e.g. "1.2.3" splits after "1.2".
      if (isNumber & addDot)
        return false;

      // A lone mark followed by a digit gets a leading zero, e.g. ".5" becomes "0.5".
      if (isNumber && word.Length == 1 && addDigit)
      {
        word = $"0{word}{c}";
        return true;
      }

      // A name starts with a letter or underscore, then takes letters, digits and underscores; it
      // never absorbs a symbol.
      if (!isText && addText)
        return false;

      if (isText)
      {
        if (!addText && !addDigit)
          return false;

        word = word + c;
        return true;
      }

      if (!isDigit && addDigit)
        return false;

      // Digits accept more digits and decimal marks, so "12,5" becomes one word and later parses
      // as 12.5.
      if (isDigit)
      {
        if (!addDot && !addDigit)
          return false;

        word = word + c;
        return true;
      }

      // Symbol words grow greedily while the longer string is still a known operator name.
      if (!OnpExpressionOperator<T>.ContainsOperator(word + c))
        return false;

      word = word + c;
      return true;
    }

    private static object ParseToArgument(string value)
    {
      if (string.IsNullOrEmpty(value))
        return null;
      if (value == "(")
        return OnpSpecialAgrumentType.OpenParenthesis;
      if (value == ")")
        return OnpSpecialAgrumentType.CloseParenthesis;
      if (value == ";")
        return OnpSpecialAgrumentType.Separator;

      // Commas become dots and parsing uses the invariant culture, so either mark works as the
      // decimal point whatever the user's locale; the result is a boxed decimal.
      if (decimal.TryParse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var dec))
        return dec;

      // Anything else is looked up as an operator name; if the lookup yields null, Parse fails.
      return OnpExpressionOperator<T>.GetOperator(value);
    }
  }
}
