/*
 * Pairs a report view explorer node with one of its columns, giving that column a path, filters,
 * primitives, a dictionary and a foreign key. Paths are built from the explorer's path plus the
 * column name. Primitives are resolved back to column locations, either in the same explorer or in
 * an inner-list child chosen by alias. Equality depends on both the explorer and the column.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewColumnLocation
    {
        public ReportViewExplorer Directory { get; }
        public ReportViewColumn Property { get; }
        public ReportViewInstance List => Directory.CurrentView;

        public string FullPath
        {
            get
            {
                // A null or empty RelativePath means the bare column name is the path; otherwise
                // "a.b" with column "C" gives "a.b.C".
                if (string.IsNullOrEmpty(Directory.RelativePath))
                    return Property.Name;

                return $"{Directory.RelativePath}{'.'}{Property.Name}";
            }
        }

        /// <summary>
        /// There is no empty-prefix check here, so an empty OldFullPath yields "/C" for column C.
        /// </summary>
        public string OldFullPath => $"{Directory.OldFullPath}{'/'}{Property.Name}";

        public IEnumerable<ReportViewColumnFilter> Filters
        {
            get { return Property.FilterElements.Select(x => new ReportViewColumnFilter(this, x)); }
        }

        internal ReportViewColumnLocation(ReportViewExplorer directory, ReportViewColumn property)
        {
            Guard.ArgumentNotNull(directory, nameof(directory));
            Guard.ArgumentNotNull(property, nameof(property));

            Directory = directory;
            Property = property;
        }

        internal IEnumerable<ReportViewColumnPrimitive> GetPrimitives(ReportViewColumnPrimitiveDestination destination)
        {
            // Keeps an element only when its Destination has every bit of destination set; for
            // example, 0b011 matches 0b001 but not 0b100.
            return Property.Elements
                .Where(x => (x.Destination & destination) == destination)
                .Select(x => x.Primitive);
        }

        internal ReportViewColumnLocation GetPropertyFromPrimitive(ReportViewColumnPrimitive primitive)
        {
            // Current-list primitives name a column of this explorer. Other primitives are
            // searched for among InnerList children whose relation value equals the alias, and
            // First throws if the name is absent.
            if (primitive.IsCurrentList)
                return Directory.GetColumns().First(x => x.Property.Name == primitive.ListPropertyName);

            foreach (var child in Directory.GetChilds())
            {
                if (child.ParentRelationType == ReportViewParentRelationType.InnerList && child.ParentRelationValue == primitive.ListAlias)
                {
                    return child.GetColumns().First(x => x.Property.Name == primitive.ListPropertyName);
                }
            }

            throw new System.Exception("Primitive not found");
        }

        public ReportViewForeignKey TryGetForeignKey()
        {
            return Directory.CurrentView.Definition.ForeignKeys[Property];
        }

        public IReportDictionary GetDictionary()
        {
            var unit = Directory.Unit;
            var dictoraryName = Property.Metadata.DictionaryName;
            // A missing dictionary name gives null instead of a provider lookup.
            if (string.IsNullOrEmpty(dictoraryName))
                return null;

            return unit.DictionaryProvider[dictoraryName];
        }

        public string GetDirectoryDisplayName()
        {
            // Reverse followed by Skip(1) drops the last item that Recursive yields before the
            // display names are joined with " - ".
            return string.Join(" - ", CollectionHelper.Recursive(Directory, x => x.Parent).Reverse().Skip(1).Select(x => x.CurrentView.Definition.DisplayName));
        }


        protected bool Equals(ReportViewColumnLocation other)
        {
            return Equals(Directory, other.Directory) && Equals(Property, other.Property);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            return Equals((ReportViewColumnLocation)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same two members that Equals compares, so equal locations hash alike;
                // unchecked lets the multiply by 397 wrap on overflow.
                return ((Directory != null ? Directory.GetHashCode() : 0) * 397) ^ (Property != null ? Property.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
