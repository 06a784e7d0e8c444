/*
 * Collects the fields a report query must read and gives each a stable index. Each requested
 * column location becomes a Property at the next position in Properties. Each of its data parts
 * resolves either to another Property, added recursively as auxiliary, or to a named database
 * Primitive shared by all properties. The owner context checks each location through CheckProperty
 * and names each database part through IncludePropertyPrimitive. Entries are only appended, never
 * removed or reordered, so the indices held by earlier entries stay valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContextDataSection
    {
        private readonly List<Property> m_properties = new List<Property>();
        private readonly List<Primitive> m_primitives = new List<Primitive>();
        private readonly ListReportDataContext m_owner;
        /// <summary>
        /// Read-only wrappers over the backing lists, built once; because ReadOnlyCollection wraps
        /// rather than copies, callers see entries appended after they took the reference.
        /// </summary>
        private readonly ReadOnlyCollection<Primitive> _primitives;
        private readonly ReadOnlyCollection<Property> _properties;

        public IList<Primitive> Primitives => _primitives;
        public IList<Property> Properties => _properties;

        internal ListReportDataContextDataSection(ListReportDataContext owner)
        {
            Guard.ArgumentNotNull(owner, nameof(owner));
            m_owner = owner;

            _primitives = new ReadOnlyCollection<Primitive>(m_primitives);
            _properties = new ReadOnlyCollection<Property>(m_properties);
        }

        public Property Add(ReportViewColumnLocation property)
        {
            // Both public overloads pass isAuxiliary as false, so a field first pulled in as an
            // auxiliary part is promoted to requested when asked for directly.
            return AddInner(property, null, false);
        }
        public Property Add(ReportViewColumnLocation property, string expression, string customDisplayName = null)
        {
            return AddInner(property, expression, false, customDisplayName);
        }
        /// <summary>
        /// Fields are deduplicated by full path; the same path asked for again returns the existing
        /// entry, and a non-auxiliary ask marks it as requested, no longer auxiliary.
        /// </summary>
        private Property AddInner(ReportViewColumnLocation property, string expression, bool isAuxiliary, string customDisplayName = null)
        {
            // The check runs before the duplicate lookup, so a repeated path is checked again each
            // time.
            m_owner.CheckProperty(property);

            foreach (var existsProperty in m_properties)
                if (existsProperty.PropertyLocation.FullPath == property.FullPath)
                {
                    // AND keeps a field requested once anything requests it. For example, existing
                    // true with a direct ask (false) gives false, while existing false with an
                    // auxiliary ask (true) stays false. A repeat keeps the first expression and
                    // display name and ignores the new ones.
                    existsProperty.IsAuxiliary &= isAuxiliary;
                    return existsProperty;
                }

            // Index is the position in the properties list, which is what row readers use to find
            // a value.
            var result = new Property(property, expression, m_properties.Count, isAuxiliary, customDisplayName);
            // The entry is appended before its parts are walked, so its index is fixed, and a
            // nested lookup of the same path finds this entry instead of adding a second one.
            m_properties.Add(result);

            // Parts drawn from another report column are added recursively as auxiliary fields and
            // referenced by index; database parts are deduplicated by full name in the primitives
            // list.
            foreach (var primitive in property.GetPrimitives(ReportViewColumnPrimitiveDestination.Data))
                if (primitive.SourceType == ReportViewColumnValueSourceType.ReportView)
                {
                    var aux = property.GetPropertyFromPrimitive(primitive);
                    // The nested field takes the outer expression but no custom display name. Its
                    // own parts are appended during this call, before the outer field's remaining
                    // parts. Example: adding A, whose part refers to column B, gives Properties A
                    // at 0 and B at 1 (auxiliary), and A's part holds index 1.
                    var p = AddInner(aux, expression, true);
                    result.AddPropertyPrimitive(new PropertyPrimitive(primitive, PropertyPrimitiveType.Property, p.Index));
                }
                else
                {
                    // The owner returns the name under which the database part is included, and
                    // that name is the key used to deduplicate it.
                    var primitiveFullName = m_owner.IncludePropertyPrimitive(property, primitive);

                    // Linear search; for each name the first match wins, so the list holds each
                    // name once.
                    var primitiveIndex = -1;
                    for (var i = 0; i < m_primitives.Count; i++)
                        if (m_primitives[i].FullName == primitiveFullName)
                        {
                            primitiveIndex = i;
                            break;
                        }

                    if (primitiveIndex == -1)
                    {
                        // The new index is the count before the append. For example, two columns
                        // reading the same field both get index 0 when it was the first primitive
                        // added.
                        primitiveIndex = m_primitives.Count;
                        m_primitives.Add(new Primitive(primitiveFullName));
                    }

                    // The part records both its source primitive and where its value lives, so a
                    // row reader can resolve it without searching by name.
                    result.AddPropertyPrimitive(new PropertyPrimitive(primitive, PropertyPrimitiveType.Primitive, primitiveIndex));
                }

            return result;
        }


        /// <summary>
        /// One requested field; its parts point either to another property or to a database
        /// primitive by index.
        /// </summary>
        public class Property
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            /// VARIABLES
            ///////////////////////////////////////////////////////////////////////////////////////

            private readonly List<PropertyPrimitive> m_primitives = new List<PropertyPrimitive>();
            private readonly ReadOnlyCollection<PropertyPrimitive> _primitives;


            ///////////////////////////////////////////////////////////////////////////////////////
            /// PROPERTIES
            ///////////////////////////////////////////////////////////////////////////////////////

            public ReportViewColumnLocation PropertyLocation { get; }
            private string Expression { get; }
            public IList<PropertyPrimitive> Primitives => _primitives;
            public int Index { get; }
            /// <summary>
            /// True while the field exists only because another field needs it.
            /// </summary>
            public bool IsAuxiliary { get; internal set; } = true;
            public string CustomDisplayName { get; }



            ///////////////////////////////////////////////////////////////////////////////////////
            /// CONSTRUCTORS METHODS
            ///////////////////////////////////////////////////////////////////////////////////////

            internal Property(ReportViewColumnLocation propertyLocation, string expression, int index, bool isAuxiliary, string customDisplayName)
            {
                Guard.ArgumentNotNull(propertyLocation, nameof(propertyLocation));
                this.PropertyLocation = propertyLocation;
                this.Expression = expression;
                this.Index = index;
                this.IsAuxiliary = isAuxiliary;
                this.CustomDisplayName = customDisplayName;

                // The wrapper is built over the private list, so parts added later through
                // AddPropertyPrimitive show up in Primitives.
                _primitives = new ReadOnlyCollection<PropertyPrimitive>(m_primitives);
            }


            ///////////////////////////////////////////////////////////////////////////////////////
            /// CONTROLLER METHODS
            ///////////////////////////////////////////////////////////////////////////////////////

            internal void AddPropertyPrimitive(PropertyPrimitive primitive)
            {
                Guard.ArgumentNotNull(primitive, nameof(primitive));
                // Parts keep the order in which AddInner walked the location's data primitives.
                m_primitives.Add(primitive);
            }
        }
        /// <summary>
        /// Index refers to Properties or Primitives depending on PrimitiveType.
        /// </summary>
        public class PropertyPrimitive
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            /// PROPERTIES
            ///////////////////////////////////////////////////////////////////////////////////////
            public PropertyPrimitiveType PrimitiveType { get; }
            /// <summary>
            /// Position in the section's Properties or Primitives list, depending on PrimitiveType.
            /// </summary>
            public int Index { get; }
            public ReportViewColumnPrimitive Primitive { get; }


            ///////////////////////////////////////////////////////////////////////////////////////
            /// CONSTRUCTORS METHODS
            ///////////////////////////////////////////////////////////////////////////////////////

            internal PropertyPrimitive(ReportViewColumnPrimitive primitive, PropertyPrimitiveType primitiveType, int index)
            {
                // The source primitive is stored as given; a nested report-column part and a
                // database part both keep it.
                Primitive = primitive;
                this.PrimitiveType = primitiveType;
                this.Index = index;
            }
        }
        /// <summary>
        /// A database field identified only by its full name; its position in the section's
        /// Primitives list is the index that parts store.
        /// </summary>
        public class Primitive
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            /// PROPERTIES
            ///////////////////////////////////////////////////////////////////////////////////////

            public string FullName { get; }


            ///////////////////////////////////////////////////////////////////////////////////////
            /// CONSTRUCTORS METHODS
            ///////////////////////////////////////////////////////////////////////////////////////

            internal Primitive(string fullName)
            {
                // The full name is the only key AddInner compares when it reuses an entry, so each
                // entry is created with a name.
                Guard.ArgumentNotNullOrEmpty(fullName, nameof(fullName));
                FullName = fullName;
            }
        }

        public enum PropertyPrimitiveType : int
        {
            /// <summary>
            /// Index points into the section's Properties list.
            /// </summary>
            Property = 0,
            /// <summary>
            /// Index points into the section's Primitives list.
            /// </summary>
            Primitive = 1
        }
    }
}
