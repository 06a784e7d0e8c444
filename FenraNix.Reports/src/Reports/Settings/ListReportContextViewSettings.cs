/*
 * View options for a list report: auto refresh, row height and the visibility of the filter pane.
 * Some properties only reflect others, so state lives in the backing fields alone.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextViewSettings : ListReportContextElement
    {
        #region Fields

        private int _rowHeight;
        private bool _disableAutoRefresh;

        private bool? _filtersVisible;

        #endregion
        #region Properties

        /// <summary>
        /// Inverse of DisableAutoRefresh and ignored by Json.NET, so only the disabled flag is
        /// written.
        /// </summary>
        [UILayout(15, Row = 0)]
        [JsonIgnore]
        public bool AutoRefresh
        {
            get => !DisableAutoRefresh;
            set => DisableAutoRefresh = !value;
        }
        [Browsable(false)]
        public bool DisableAutoRefresh
        {
            get => _disableAutoRefresh;
            set => SetValue(ref _disableAutoRefresh, value);
        }
        /// <summary>
        /// True when RowHeight is positive. Switching it on sets the height to 20 and switching it
        /// off sets 0, which drops any earlier height.
        /// </summary>
        [UILayout(29, Row = 2)]
#pragma warning disable IDE0027
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool CustomRowHeight
#pragma warning restore IDE0027
        {
            get => RowHeight > 0;
            set => RowHeight = value ? 20 : 0;
        }
        [UILayout(37, Row = 3)]
        [UIAccess(CanReadProperty = nameof(CustomRowHeight))]
        [UINumeric(Minimum = 15, Maximum = 300)]
        public int RowHeight
        {
            get => _rowHeight;
            set => SetValue(nameof(RowHeight), ref _rowHeight, value);
        }
        public int FiltersSpliterPosition { get; set; }
        public bool? FiltersVisible
        {
            // An explicit value wins; while it is unset, visibility is inferred from the splitter,
            // so position 0 means hidden. Setting null returns to the inferred value.
            get => _filtersVisible ?? FiltersSpliterPosition > 0;
            set => _filtersVisible = value;
        }

        #endregion
    }
}
