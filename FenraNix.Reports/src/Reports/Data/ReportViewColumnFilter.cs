/*
 * Pairs a column location with the column element it filters. Both parts must be non-null, and
 * Name and FilterType are read from the element on each access.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewColumnFilter
    {
        public string Name => PropertyPrimitive.Name;
        public Type FilterType => PropertyPrimitive.Primitive.ConstructPropertyType;

        public ReportViewColumnLocation PropertyLocation { get; }
        public ReportViewColumnElement PropertyPrimitive { get; }

        /// <summary>
        /// Internal, so only code in this assembly can create column filters.
        /// </summary>
        internal ReportViewColumnFilter(ReportViewColumnLocation propertyLocation, ReportViewColumnElement propertyPrimitive)
        {
            Guard.ArgumentNotNull(propertyLocation, nameof(propertyLocation));
            Guard.ArgumentNotNull(propertyPrimitive, nameof(propertyPrimitive));

            PropertyLocation = propertyLocation;
            PropertyPrimitive = propertyPrimitive;
        }
    }
}
