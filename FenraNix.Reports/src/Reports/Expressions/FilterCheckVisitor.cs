/*
 * Provides a base visitor that walks a whole filter tree and returns null, for subclasses that
 * only need to inspect certain nodes. Binary, unary and cast nodes with a missing operand raise a
 * plain Exception during the walk.
 */
using System;

namespace FenraNix.Reports.Expressions
{
    public abstract class FilterCheckVisitor : IFilterVisitor
    {
        public virtual object Visit(FilterOperand value)
        {
            return null;
        }
        public virtual object Visit(FilterOperatorBinary value)
        {
            if (value.OperandLeft == null || value.OperandRight == null)
                throw new Exception();
            // The left operand is visited before the right. A subclass that collects state sees
            // the operands in source order.
            value.OperandLeft.Accept(this);
            value.OperandRight.Accept(this);
            return null;
        }
        public virtual object Visit(FilterOperatorGroup value)
        {
            foreach (var filter in value.Operants)
                filter.Accept(this);
            return null;
        }
        public virtual object Visit(FilterOperatorIn value)
        {
            value.OperandTest.Accept(this);
            foreach (var filter in value.Operants)
                filter.Accept(this);
            return null;
        }
        /// <summary>
        /// This overload returns the operand's result, while the binary, group and In overloads
        /// discard their children's results and return null.
        /// </summary>
        public virtual object Visit(FilterOperatorUnary value)
        {
            if (value.Operand == null)
                throw new Exception();
            return value.Operand.Accept(this);
        }

        /// <summary>
        /// This method is not virtual, unlike the others, so subclasses cannot override how cast
        /// nodes are walked.
        /// </summary>
        public object Visit(FilterOperatorCast value)
        {
            if (value.Operand == null)
                throw new Exception();
            return value.Operand.Accept(this);
        }

        public object Visit(FilterFunction value)
        {
            return value.Operand.Accept(this);
        }
    }
}
