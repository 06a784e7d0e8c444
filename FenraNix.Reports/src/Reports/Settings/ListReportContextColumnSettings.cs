/*
 * Column entry with per-column display settings: an optional custom caption that overrides the
 * resolved property's display name, a size mode, and a read-only view of the column path.
 */
using Newtonsoft.Json;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextColumnSettings : ListReportContextColumn
    {
        #region Properties
        
        [UIListColumn(12)]
        public override string ColumnDisplayName
        {
            get
            {
                var displayName = CustomColumnDisplayName;
                if (!string.IsNullOrWhiteSpace(displayName))
                    return displayName;
                return base.ColumnDisplayName;
            }
        }

        /// <summary>
        /// Skipped by Json.NET because ColumnFullPath already carries the same string.
        /// </summary>
        [JsonIgnore]
        [UILayout(27, Row = 0)]
        [UIGroup("Settings")]
        public string FullPath => ColumnFullPath;

        private string _customPropertyDisplayName;
        [UILayout(31, Row = 1)]
        [UIGroup("Settings")]
        public virtual string CustomColumnDisplayName
        {
            // A caption equal to the base display name reads as null, so setting it to the default
            // behaves as unset even though the raw string is kept.
            get => base.ColumnDisplayName == _customPropertyDisplayName ? null : _customPropertyDisplayName;
            set => this.SetValue((nameof(CustomColumnDisplayName)), ref _customPropertyDisplayName, value?.Trim());
        }

        private UIListColumnSizeMode _sizeMode;
        [UILayout(42, Row = 2)]
        [UIGroup("Settings")]
        public virtual UIListColumnSizeMode SizeMode
        {
            get => _sizeMode;
            set => this.SetValue(nameof(SizeMode), ref _sizeMode, value);
        }

        #endregion
        #region Constructors
        
        public ListReportContextColumnSettings()
        {
        }
        public ListReportContextColumnSettings(ReportViewColumnLocation column) : base(column)
        {
            // Icon-only properties start with Automatic sizing; other columns keep the enum's
            // default value.
            if (column.Property.Metadata.IsIconOnly)
                _sizeMode = UIListColumnSizeMode.Automatic;
        }

        #endregion
    }
}
