/*
 * Binary node of the filter tree: two sub-filters joined by an operator, handed to a visitor by
 * double dispatch and able to print its operator as text.
 */
using System;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorBinary : Filter
    {
        public Filter OperandLeft { get; set; }
        public BinaryOperatorType OperatorType { get; set; }
        public Filter OperandRight { get; set; }

        /// <summary>
        /// Calls the visitor's overload for this node type; the visitor decides what the node
        /// evaluates or renders to, and its result is returned unchanged.
        /// </summary>
        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Maps the operator to its SQL-style text; any other value throws.
        /// </summary>
        public string GetOperatorString()
        {
            switch (OperatorType)
            {
                case BinaryOperatorType.Plus: return "+";
                case BinaryOperatorType.Minus: return "-";
                case BinaryOperatorType.Divide: return "/";
                case BinaryOperatorType.Modulo: return "%";
                case BinaryOperatorType.Multiply: return "*";

                case BinaryOperatorType.BitwiseAnd: return "&";
                case BinaryOperatorType.BitwiseOr: return "|";
                // Exclusive or is written as "#", not "^".
                case BinaryOperatorType.BitwiseXor: return "#";

                case BinaryOperatorType.Equal: return "=";
                // Inequality is written "<>" rather than "!=".
                case BinaryOperatorType.NotEqual: return "<>";
                case BinaryOperatorType.Greater: return ">";
                case BinaryOperatorType.GreaterOrEqual: return ">=";
                case BinaryOperatorType.Less: return "<";
                case BinaryOperatorType.LessOrEqual: return "<=";
                // Like yields the bare keyword, with no wildcard handling here.
                case BinaryOperatorType.Like: return "LIKE";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
