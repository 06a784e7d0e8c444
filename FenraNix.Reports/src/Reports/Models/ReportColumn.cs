/*
 * Describes a report column by its path and, once bound, by the location of its view column.
 */
using System.ComponentModel;

using FenraNix.Reports.Data;

namespace FenraNix.Reports.Models
{
    public class ReportColumn : ReportModelBase
    {
        #region Fields

        private string _fullPath;

        #endregion

        #region Properties

        /// <summary>
        /// Only internal code sets this; it is not part of change notification.
        /// </summary>
        public ReportViewColumnLocation Instance { get; internal set; }

        public string FullPath
        {
            get => _fullPath;
            set => SetValue(nameof(FullPath), ref _fullPath, value);
        }

        #endregion

        #region Constructors

        public ReportColumn() { }
        /// <summary>
        /// This constructor writes the field directly, so setting the path here goes around
        /// SetValue.
        /// </summary>
        public ReportColumn(string fullPath) => _fullPath = fullPath;
        public ReportColumn(ReportViewColumnLocation instance) => Instance = instance;

        #endregion

        #region ReportLayoutComponent

        /// <summary>
        /// Copies only the path. The bound Instance is not copied, so the clone is unbound until it
        /// is bound again.
        /// </summary>
        internal ReportColumn Clone()
        {
            return new ReportColumn
            {
                _fullPath = _fullPath
            };
        }

        #endregion

        public override string ToString()
        {
            // Prefers the bound property's display name and falls back to the path.
            return Instance?.Property.DisplayName ?? FullPath;
        }
    }
}
