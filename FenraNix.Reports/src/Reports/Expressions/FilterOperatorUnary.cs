/*
 * Applies a single operator to one operand.
 */
using System;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorUnary : Filter
    {
        public UnaryOperatorType OperatorType { get; set; }
        public Filter Operand { get; set; }

        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Maps each supported operator to SQL-style text. IS NULL and IS NOT NULL are keywords,
        /// while Plus, Minus and BitwiseNot map to symbols. Any other value throws
        /// NotSupportedException.
        /// </summary>
        public string GetOperatorString()
        {
            switch (OperatorType)
            {
                case UnaryOperatorType.IsNull: return "IS NULL";
                case UnaryOperatorType.IsNotNull: return "IS NOT NULL";

                case UnaryOperatorType.Not: return "NOT";

                case UnaryOperatorType.Plus: return "+";
                case UnaryOperatorType.Minus: return "-";

                case UnaryOperatorType.BitwiseNot: return "~";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
