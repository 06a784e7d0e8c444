using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.UI.WinForms.Utils
{
  /// <summary>
  /// An operator or one-argument function of a reverse-Polish expression: + - * / % ^ and
  /// abs, sqrt, round. Higher Priority binds tighter; one-argument operators bind right.
  /// </summary>
  internal class OnpExpressionOperator<T>
  {
    private static readonly List<OnpExpressionOperator<T>> s_operators = new List<OnpExpressionOperator<T>>
    {
      new OnpExpressionOperator<T>("+", 1, 2, x => x[0] + x[1]),
      new OnpExpressionOperator<T>("-", 1, 2, x => x[0] - x[1]),
      new OnpExpressionOperator<T>("*", 2, 2, x => x[0] * x[1]),
      new OnpExpressionOperator<T>("/", 2, 2, x => x[0] / x[1]),
      new OnpExpressionOperator<T>("%", 2, 2, x => x[0] % x[1]),
      new OnpExpressionOperator<T>("^", 3, 2, x => (T)Convert.ChangeType(Math.Pow(Convert.ToDouble(x[0]), Convert.ToDouble(x[1])), typeof(T))),
      new OnpExpressionOperator<T>("abs", 4, 1, x => x[0] < 0 ? -x[0] : x[0]),
      new OnpExpressionOperator<T>("sqrt", 4, 1, x => (T)Convert.ChangeType(Math.Sqrt(Convert.ToDouble(x[0])), typeof(T))),
      new OnpExpressionOperator<T>("round", 4, 1, x => (T)Convert.ChangeType(Math.Round(Convert.ToDouble(x[0])), typeof(T))),
    };

    private readonly Func<dynamic[], T> m_execute;

    public string Name { get; }
    public int Priority { get; }
    public int Arguments { get; }

    private OnpExpressionOperator(string name, int priority, int arguments, Func<dynamic[], T> execute)
    {
      Name = name;
      Priority = priority;
      Arguments = arguments;
      m_execute = execute;
    }

    /// <summary>
    /// Takes its arguments from the stack (the last one on top) and pushes the result.
    /// </summary>
    public void Execute(Stack<T> arguments)
    {
      var values = new dynamic[Arguments];
      for (var i = Arguments - 1; i >= 0; i--)
        values[i] = arguments.Pop();
      arguments.Push(m_execute(values));
    }

    /// <summary>
    /// Whether some operator begins with the text, so a word may still grow into one.
    /// </summary>
    public static bool ContainsOperator(string text)
      => s_operators.Any(x => x.Name.StartsWith(text, StringComparison.OrdinalIgnoreCase));

    public static OnpExpressionOperator<T> GetOperator(string name)
      => s_operators.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

    public override string ToString() => Name;
  }
}
