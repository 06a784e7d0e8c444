/*
 * Evaluates an infix expression string over T. The parsed tokens are reordered into postfix with a
 * shunting-yard pass, and the postfix sequence is then folded on an argument stack.
 * TryCalculate(string, out T) returns false both for unparsable text and for any exception thrown
 * during conversion or evaluation.
 */
using System;
using System.Collections.Generic;

namespace FenraNix.UI.WinForms.Utils
{
  internal class Onp<T>
  {
    public static bool TryCalculate(string text, out T value)
    {
      OnpExpression<T> exp = OnpExpression<T>.Parse(text);
      if (exp is null)
      {
        value = default;
        return false;
      }

      try
      {
        value = TryCalculate(exp);
        return true;
      }
      catch
      {
        value = default;
        return false;
      }
    }

    private static T TryCalculate(OnpExpression<T> exp)
    {
      var queue = new Stack<object>();
      var stack = new Stack<OnpExpressionOperator<T>>();

      foreach (var item in exp)
      {
        // A null on the operator stack marks an open parenthesis; a close parenthesis moves
        // operators to the output until that marker, which is dropped. An unmatched close empties
        // the stack, and the resulting Pop exception becomes false.
        if (item.Equals(OnpSpecialAgrumentType.OpenParenthesis))
          stack.Push(null);
        else if (item.Equals(OnpSpecialAgrumentType.CloseParenthesis))
        {
          var item1 = stack.Pop();
          while (item1 != null)
          {
            queue.Push(item1);
            item1 = stack.Pop();
          }
        }
        else if (item is T)
          queue.Push((T)item);
        else if (item is OnpExpressionOperator<T>)
        {
          var item1 = (OnpExpressionOperator<T>)item;

          while (stack.Count > 0)
          {
            var item2 = stack.Pop();
            var p2 = item2?.Priority ?? 0;

            // Pops while the stacked operator binds tighter, or binds equally and the new one is
            // not unary; the parenthesis marker counts as priority 0.
            if (p2 > item1.Priority || (p2 == item1.Priority && item1.Arguments != 1))
              queue.Push(item2);
            else
            {
              stack.Push(item2);
              break;
            }
          }

          stack.Push(item1);
        }
      }

      while (stack.Count > 0)
        queue.Push(stack.Pop());

      // queue is a Stack whose top is the last output; the Stack constructor enumerates it
      // top-first and pushes each item, reversing it, so the new stack pops in output order.
      return TryCalculate(new Stack<object>(queue));
    }

    private static T TryCalculate(Stack<object> stack)
    {
      if (stack.Count == 0)
        throw new Exception();

      var arguments = new Stack<T>();
      while (stack.Count > 0)
      {
        var item = stack.Pop();

        // Each operator takes its operands from the argument stack and pushes its result; a
        // well-formed expression leaves exactly one value.
        if (item is OnpExpressionOperator<T> o)
          o.Execute(arguments);
        else
          arguments.Push((T)item);
      }

      if (arguments.Count != 1)
        throw new Exception();

      return arguments.Pop();
    }
  }
}
