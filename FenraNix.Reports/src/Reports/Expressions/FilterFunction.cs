/*
 * Represents a named function applied to one operand filter. The constructor requires a name that
 * Guard accepts as a member name and a non-null operand. The settable properties are not checked
 * again after construction.
 */
using FenraNix.Utils;

namespace FenraNix.Reports.Expressions
{
    public class FilterFunction : Filter
    {
        public string FunctionName { get; set; }
        public Filter Operand { get; set; }

        public FilterFunction(string functionName, Filter operand)
        {
            Guard.ArgumentIsValidMemberName(functionName, nameof(functionName));
            Guard.ArgumentNotNull(operand, nameof(operand));

            FunctionName = functionName;
            Operand = operand;
        }

        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}
