/*
 * Wraps an operand with a target type to cast it to. The constructor accepts null for both
 * arguments; FilterCheckVisitor rejects a null operand.
 */
using System;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorCast : Filter
    {
        public Type CastType { get; set; }
        public Filter Operand { get; set; }

        public FilterOperatorCast(Type castType, Filter operand)
        {
            CastType = castType;
            Operand = operand;
        }

        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
