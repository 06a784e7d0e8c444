/*
 * Joins any number of child filters with And or Or. Filter.Combine builds and flattens these
 * groups, and Description is only carried along.
 */
using System;
using System.Collections.Generic;

namespace FenraNix.Reports.Expressions
{
    public class FilterOperatorGroup : Filter
    {
        public FilterOperatorGroupType OperatorType { get; set; }
        public IList<Filter> Operants { get; set; }
        public string Description { get; set; }

        public FilterOperatorGroup()
        {
            // The list starts empty, so Operants is never null unless a caller replaces it.
            Operants = new List<Filter>();
        }

        public override object Accept(IFilterVisitor visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Returns the SQL-style keyword for the group. Any value other than And or Or throws
        /// NotSupportedException.
        /// </summary>
        public string GetOperatorString()
        {
            switch (OperatorType)
            {
                case FilterOperatorGroupType.And: return "AND";
                case FilterOperatorGroupType.Or: return "OR";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
