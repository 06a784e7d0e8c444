/*
 * Builds the ordering parts of a list-report query. Add asks a column's logic for its order parts.
 * Database parts are resolved to qualified names and kept once each in Primitives, while parts
 * that point to another report-view column recurse into Add for that column. Properties lists
 * every column reached. IsAuxiliary is false only for columns requested directly, which separates
 * requested sort columns from those pulled in by recursion.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Reports.Logic;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContextOrderBySection
    {
        private readonly ListReportDataContext m_owner;
        private readonly List<Property> m_properties = new List<Property>();
        private readonly List<Primitive> m_primitives = new List<Primitive>();
        private readonly ReadOnlyCollection<Primitive> _primitives;
        private readonly ReadOnlyCollection<Property> _properties;


        public IList<Primitive> Primitives => _primitives;
        public IList<Property> Properties => _properties;


        internal ListReportDataContextOrderBySection(ListReportDataContext owner)
        {
            Guard.ArgumentNotNull(owner, nameof(owner));
            this.m_owner = owner;

            _primitives = new ReadOnlyCollection<Primitive>(m_primitives);
            _properties = new ReadOnlyCollection<Property>(m_properties);
        }

        public Property Add(ReportViewColumnLocation property, bool sortDescending)
        {
            m_owner.CheckProperty(property);

            // Adding a column again returns its existing entry and marks it non-auxiliary, without
            // expanding it again. The new sortDescending is ignored, so the first direction stays.
            foreach (var existsProperty in m_properties)
                if (existsProperty.PropertyLocation == property)
                {
                    existsProperty.IsAuxiliary = false;
                    return existsProperty;
                }

            // The entry is stored before its parts are expanded. A column whose parts lead back to
            // itself therefore hits the duplicate check above instead of recursing again.
            var result = new Property(property, sortDescending) { IsAuxiliary = false };
            m_properties.Add(result);

            foreach (var orderPart in property.Property.Logic.GetOrderParts(property.Property, sortDescending))
            {
                if (orderPart.Primitive.Primitive.SourceType == ReportViewColumnValueSourceType.ReportView)
                {
                    var nestedLocation = property.GetPropertyFromPrimitive(orderPart.Primitive.Primitive);
                    // The recursive Add sets IsAuxiliary to false, so the earlier flag is read
                    // first and restored. A nested column not yet present defaults to true and
                    // becomes auxiliary, while one already requested directly stays non-auxiliary.
                    var wasAuxiliary = m_properties.FirstOrDefault(x => x.PropertyLocation == nestedLocation)?.IsAuxiliary ?? true;
                    Add(nestedLocation, orderPart.SortDescending).IsAuxiliary = wasAuxiliary;
                }
                else
                {
                    var primitiveFullName = m_owner.IncludePropertyPrimitive(property, orderPart.Primitive.Primitive);
                    // Primitives are deduplicated by full name, so the sort direction of the first
                    // column that contributed a given name wins.
                    if (!Primitives.Any(x => x.FullName == primitiveFullName))
                        m_primitives.Add(new Primitive(primitiveFullName, orderPart.SortDescending));
                }
            }

            return result;
        }

        public class Property
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            /// PROPERTIES
            ///////////////////////////////////////////////////////////////////////////////////////

            public ReportViewColumnLocation PropertyLocation { get; }
            public bool SortDescending { get; }
            public bool IsAuxiliary { get; internal set; } = true;



            ///////////////////////////////////////////////////////////////////////////////////////
            /// CONSTRUCTORS METHODS
            ///////////////////////////////////////////////////////////////////////////////////////

            internal Property(ReportViewColumnLocation propertyLocation, bool sortDescending)
            {
                Guard.ArgumentNotNull(propertyLocation, nameof(propertyLocation));
                this.PropertyLocation = propertyLocation;
                this.SortDescending = sortDescending;
            }
        }

        public class Primitive
        {
            public string FullName { get; }
            public bool SortDescending { get; }

            internal Primitive(string fullName, bool sortDescending)
            {
                Guard.ArgumentNotNullOrEmpty(fullName, nameof(fullName));
                FullName = fullName;
                SortDescending = sortDescending;
            }
        }
    }
}
