/*
 * Builds display names for report explorer directories and column filters. Directory names along a
 * path are joined with dots, and a filter's name is appended to the path of its directory.
 */
using System;
using System.ComponentModel;
using System.Text;
using FenraNix.Reports.Data;
using FenraNix.Utils;

namespace FenraNix.Reports
{
    public static class ReportDisplayHelper
    {
        /// <summary>
        /// A directory reached through a foreign key takes the name of that column in the parent's
        /// current view. One reached as a variant takes its relation value. Any other takes its
        /// view's display name.
        /// </summary>
        public static string GetDirectoryDisplayName(ReportViewExplorer directory)
        {
            Guard.ArgumentNotNull(directory, nameof(directory));

            if (directory.Parent != null && directory.ParentRelationType == ReportViewParentRelationType.ForeignKey)
                return directory.Parent.CurrentView.Definition.Columns[directory.ParentRelationValue]?.DisplayName;

            if (directory.Parent != null && directory.ParentRelationType == ReportViewParentRelationType.Variant)
            {
                return directory.ParentRelationValue;
            }

            return directory.CurrentView.Definition.DisplayName;
        }
        public static string GetDirectoryFullPathName(ReportViewExplorer directory)
        {
            Guard.ArgumentNotNull(directory, nameof(directory));

            var sb = new StringBuilder();
            // Names are joined in Path order, e.g. directories Orders then Customer give
            // Orders.Customer.
            foreach (var d in directory.Path)
            {
                if (sb.Length > 0)
                    sb.Append('.');
                sb.Append(GetDirectoryDisplayName(d));
            }

            return sb.ToString();
        }
        public static string GetFilterDisplayFullPath(ReportViewColumnFilter filter)
        {
            Guard.ArgumentNotNull(filter, nameof(filter));

            var sb = new StringBuilder();
            sb.Append(GetDirectoryFullPathName(filter.PropertyLocation.Directory));
            sb.Append('.');
            sb.Append(GetFilterDisplayName(filter));

            return sb.ToString();
        }
        public static string GetFilterDisplayName(ReportViewColumnFilter filter)
        {
            Guard.ArgumentNotNull(filter, nameof(filter));

            var pn1 = filter.PropertyLocation.Property.DisplayName;
            var pn2 = filter.PropertyPrimitive.Primitive.DisplayName;
            // The primitive's name is appended only when it is non-empty, differs from the
            // property's name and the property has more than one element, e.g. Address - City.
            if (!String.IsNullOrEmpty(pn2) && pn1 != pn2 && filter.PropertyLocation.Property.Elements.Count > 1)
                return pn1 + " - " + pn2;
            return pn1;
        }
    }
}
