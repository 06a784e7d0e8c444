using System;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represents relationship between two views.
    /// </summary>
    [Serializable]
    public class ReportViewForeignKey
    {
        /// <summary>
        /// Gets target view name.
        /// </summary>
        public string TargetViewName { get; }

        /// <summary>
        /// Gets local view column.
        /// </summary>
        public ReportViewColumn Property { get; }

        /// <exception cref="ArgumentException"><paramref name="targetViewName"/> is invalid member name.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="property"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="property"/> represents invalid column.</exception>
        public ReportViewForeignKey(ReportViewColumn property, string targetViewName)
        {
            // The argument name passed here differs from the parameter name, so the exception
            // reports "targetListName".
            Guard.ArgumentIsValidMemberName(targetViewName, "targetListName");
            Guard.ArgumentNotNull(property, nameof(property));

            // Every element must be a data value read from this view's own source; filter-only,
            // order-only or column-referencing parts are rejected.
            if (!property.Elements.All(x => x.IsValueElement && x.Primitive.SourceType == ReportViewColumnValueSourceType.DataSource))
                throw new ArgumentException("Invalid property build structure.");

            TargetViewName = targetViewName;
            Property = property;
        }

        public override string ToString()
        {
            return Property.ToString();
        }
    }
}
