/*
 * Gives column value and style logic access to the current row's raw values, by index or by
 * primitive name, along with the report unit and the property being shown. Subclasses supply the
 * row data. The cache is created lazily and lives as long as the context instance.
 */
using System.Collections.Generic;

using FenraNix.Reports.Data;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.Reports.Logic
{
    public abstract class ReportViewColumnValueContext
    {
        #region Fields 

        private Dictionary<string, object> _cahce;

        #endregion

        #region Properties

        /// <summary>
        /// The dictionary is created on first access and lives as long as this context instance.
        /// </summary>
        public IDictionary<string, object> Cache => _cahce ?? (_cahce = new Dictionary<string, object>());

        public ListReportDataContextDataSection.Property Property { get; }

        public abstract int CurrentRowIndex { get; }

        public abstract ReportUnit ListUnit { get; }

        public abstract object this[int index] { get; }

        public abstract object this[string primitiveName] { get; }

        #endregion

        #region Constructors

        public ReportViewColumnValueContext(ListReportDataContextDataSection.Property property)
        {
            Guard.ArgumentNotNull(property, nameof(property));

            Property = property;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each typed getter converts the raw value with default(T) as the fallback, so a missing
        /// value gives 0 for int.
        /// </summary>
        public T GetValue<T>(int index) => DataHelper.TryChangeTypeDefault(this[index], default(T));
        public T GetValue<T>(string primitiveName) => DataHelper.TryChangeTypeDefault(this[primitiveName], default(T));
        /// <summary>
        /// Returns null when the report unit has no image provider.
        /// </summary>
        public object GetImage(string name) => ListUnit.ImageProvider?.GetImage(name);

        #endregion
    }
}
