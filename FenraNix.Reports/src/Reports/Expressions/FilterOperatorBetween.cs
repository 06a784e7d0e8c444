/*
 * Describes an inclusive range test. Accept never visits a Between node itself; it rewrites the
 * node as an And group of two GreaterOrEqual comparisons.
 */
namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorBetween : Filter
    {
        public Filter OperandTest { get; set; }
        public Filter OperandBegin { get; set; }
        public Filter OperandEnd { get; set; }

        public override object Accept(IFilterVisitor visitor)
        {
            FilterOperatorGroup group = new FilterOperatorGroup();
            group.OperatorType = FilterOperatorGroupType.And;
            // The range is inclusive at both ends. With begin 1, end 10 and test 10, both 10 >= 1
            // and 10 >= 10 hold. A new group is built on every Accept call, so the visitor's
            // changes to it are lost.
            group.Operants.Add(new FilterOperatorBinary { OperandLeft = OperandTest, OperatorType = BinaryOperatorType.GreaterOrEqual, OperandRight = OperandBegin });
            group.Operants.Add(new FilterOperatorBinary { OperandLeft = OperandEnd, OperatorType = BinaryOperatorType.GreaterOrEqual, OperandRight = OperandTest });

            return visitor.Visit(group);
        }
    }
}
