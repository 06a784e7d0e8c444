namespace FenraNix.Reports.Expressions
{
    /// <summary>
    /// The interface defines a visitor that has a responsible method for each node class.
    /// </summary>
    public interface IFilterVisitor
    {
        /// <summary>
        /// Visits the <see cref="FilterOperand"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperand value);
        /// <summary>
        /// Visits the <see cref="FilterOperatorBinary"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperatorBinary value);
        /// <summary>
        /// Visits the <see cref="FilterOperatorGroup"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperatorGroup value);
        /// <summary>
        /// Visits the <see cref="FilterOperatorIn"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperatorIn value);
        /// <summary>
        /// Visits the <see cref="FilterOperatorUnary"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperatorUnary value);
        /// <summary>
        /// Visits the <see cref="FilterOperatorCast"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterOperatorCast value);
        /// <summary>
        /// Visits the <see cref="FilterFunction"/> node.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object Visit(FilterFunction value);
    }
}
