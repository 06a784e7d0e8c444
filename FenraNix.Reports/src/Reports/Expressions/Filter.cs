/*
 * Builds filter expression trees and gives visitors a way to walk them. The static factories wrap
 * plain values into FilterOperand nodes and create operator nodes. Combine merges filters into And
 * or Or groups; a null filter counts as no condition, so optional conditions can be passed in
 * without checks. Visitors reach each node through Accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Expressions
{
    public abstract class Filter
    {
        /// <summary>
        /// A null value gets typeof(object) as its type, because there is no runtime type to read.
        /// Any other value keeps its runtime type: 5 becomes FilterOperand(typeof(int), 5).
        /// </summary>
        public static FilterOperand CreateOperand(object value)
        {
            if (value == null)
                return new FilterOperand(typeof(object), null);
            return new FilterOperand(value.GetType(), value);
        }


        public static Filter Unary(UnaryOperatorType operatorType, Filter operand)
        {
            return new FilterOperatorUnary
            {
                OperatorType = operatorType,
                Operand = operand
            };
        }

        /// <summary>
        /// The right-hand value goes through CreateOperand, so Binary(x, op, 5) compares x with an
        /// int operand.
        /// </summary>
        public static Filter Binary(Filter operandLeft, BinaryOperatorType operatorType, object operandRight)
        {
            return Binary(operandLeft, operatorType, CreateOperand(operandRight));
        }
        public static Filter Binary(Filter operandLeft, BinaryOperatorType operatorType, Filter operandRight)
        {
            return new FilterOperatorBinary
            {
                OperandLeft = operandLeft,
                OperatorType = operatorType,
                OperandRight = operandRight
            };
        }


        /// <summary>
        /// Both bounds go through CreateOperand. Null bounds therefore become object-typed null
        /// operands, not null filters.
        /// </summary>
        public static Filter Between(Filter operandTest, object operandBegin, object operandEnd)
        {
            return Between(operandTest, CreateOperand(operandBegin), CreateOperand(operandEnd));
        }
        public static Filter Between(Filter operandTest, Filter operandBegin, Filter operandEnd)
        {
            return new FilterOperatorBetween
            {
                OperandTest = operandTest,
                OperandBegin = operandBegin,
                OperandEnd = operandEnd
            };
        }


        /// <summary>
        /// Each int becomes its own Int32 operand. For example, In(x, 1, 2) tests x against two
        /// FilterOperand nodes.
        /// </summary>
        public static Filter In(Filter operandTest, params int[] operants)
        {
            return In(operandTest, operants.Select(x => CreateOperand(x)).ToArray());
        }
        public static Filter In(Filter operandTest, params Filter[] operants)
        {
            return new FilterOperatorIn
            {
                OperandTest = operandTest,
                Operants = operants
            };
        }


        public static Filter Cast(Filter operand, Type castType)
        {
            return new FilterOperatorCast(castType, operand);
        }

        public static Filter Function(string functionName, Filter operand)
        {
            return new FilterFunction(functionName, operand);
        }


        /// <summary>
        /// A null input returns null, not a Not node. This keeps "no filter" meaning no filter when
        /// the result is passed on to And or Or.
        /// </summary>
        public static Filter Not(Filter filter)
        {
            if (filter == null) return null;
            return new FilterOperatorUnary { Operand = filter, OperatorType = UnaryOperatorType.Not };
        }


        public static Filter And(params Filter[] filters)
        {
            return Combine(FilterOperatorGroupType.And, filters);
        }
        public static Filter And(IEnumerable<Filter> filters)
        {
            return Combine(FilterOperatorGroupType.And, filters);
        }

        public static Filter Or(params Filter[] filters)
        {
            return Combine(FilterOperatorGroupType.Or, filters);
        }
        public static Filter Or(IEnumerable<Filter> filters)
        {
            return Combine(FilterOperatorGroupType.Or, filters);
        }


        public static Filter Combine(FilterOperatorGroupType operatorType, params Filter[] filters)
        {
            return Combine(operatorType, (IEnumerable<Filter>)filters);
        }
        /// <summary>
        /// Folds the filters left to right through the two-argument Combine. Null entries are
        /// skipped. A null or empty sequence returns null. A single non-null filter is returned as
        /// it is, without being wrapped in a group.
        /// </summary>
        public static Filter Combine(FilterOperatorGroupType operatorType, IEnumerable<Filter> filters)
        {
            Filter result = null;

            if (filters != null)
            {
                foreach (var filter in filters)
                    result = Combine(operatorType, result, filter);
            }

            return result;
        }

        /// <summary>
        /// Groups of the same kind are flattened. And(And(a,b), c) yields one And group [a,b,c],
        /// while an Or group inside an And stays a single operand. Each call creates a new group
        /// and leaves the input groups unchanged, but the new group shares their child filters.
        /// </summary>
        public static Filter Combine(FilterOperatorGroupType operatorType, Filter left, Filter right)
        {
            if (left == null)
                return right;
            if (right == null)
                return left;

            var groupLeft = left as FilterOperatorGroup;
            if (groupLeft != null && groupLeft.OperatorType != operatorType)
                groupLeft = null;
            var groupRight = right as FilterOperatorGroup;
            if (groupRight != null && groupRight.OperatorType != operatorType)
                groupRight = null;

            var filter = new FilterOperatorGroup { OperatorType = operatorType };
            if (groupLeft == null)
                filter.Operants.Add(left);
            else
                filter.Operants.AddRange(groupLeft.Operants);

            if (groupRight == null)
                filter.Operants.Add(right);
            else
                filter.Operants.AddRange(groupRight.Operants);

            return filter;
        }


        /// <summary>
        /// Each subclass passes itself to the matching visitor overload, and the visitor's return
        /// value is returned unchanged.
        /// </summary>
        public abstract object Accept(IFilterVisitor visitor);
    }
}
