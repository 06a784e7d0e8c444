/*
 * Tests whether one filter matches any filter in a list. The list starts empty, and
 * FilterCheckVisitor visits the test operand first.
 */
using System.Collections.Generic;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorIn : Filter
    {
        public Filter OperandTest { get; set; }
        public IList<Filter> Operants { get; set; }

        public FilterOperatorIn()
        {
            Operants = new List<Filter>();
        }

        public override object Accept(IFilterVisitor visitor) => visitor.Visit(this);
    }
}
