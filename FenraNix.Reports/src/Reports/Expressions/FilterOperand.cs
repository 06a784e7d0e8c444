/*
 * Wraps a constant value together with its declared type. The constructor requires a type, but the
 * value may be null. ValueInternal is not set by this class.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperand : Filter
    {
        public Type OperandType { get; set; }
        public object Value { get; set; }
        internal object ValueInternal { get; set; }

        public FilterOperand(Type operandType, object value)
        {
            Guard.ArgumentNotNull(operandType, nameof(operandType));

            OperandType = operandType;
            Value = value;
        }

        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
