/*
 * Holds the persisted settings of a list report (arguments, column, order, group and filter
 * sections, view settings, charts and pivots) and turns them into a ListReportDataContext for the
 * attached view. A context is bound to a ReportViewExplorer through Initialize, the explorer
 * constructor or CreateDefault. Until then Directory and View are null, and ViewName falls back to
 * the stored name. CreateContext reads both the user-edited Section* collections and the Internal*
 * lists. The Internal* lists hold runtime-only additions that are not serialized, not cloned and
 * are cleared whenever the directory is detached. CloneData copies only the persisted sections, so
 * a clone must be initialized again before CreateContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.Collections;
using FenraNix.Collections.ObjectModel;
using FenraNix.Reports.Data;
using FenraNix.Reports.Expressions;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.WinForms;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    [Serializable]
	public class ListReportContext : ListReportContextElement
    {
        #region Members

        /// <summary>
        /// Set through the Directory setter by Initialize. ClearDirectory resets it directly and is
        /// the only path that stores null here.
        /// </summary>
        private ReportViewExplorer _directory;

        /// <summary>
        /// Persisted view name, returned by ViewName only while no view is attached.
        /// </summary>
        private string _listName;
        private ListReportContextFilter _sectionFilter;
        private ListReportContextViewSettings _viewSettings;

        #endregion

        #region Properties

        /// <summary>
        /// Members marked IgnoreDataMember are runtime-only state and are not serialized. After
        /// deserialization Directory stays null until Initialize runs.
        /// </summary>
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public ReportViewExplorer Directory
        {
            get => _directory;
            // The private setter rejects null, so detaching the directory goes through
            // ClearDirectory instead.
            private set
			{
                Guard.ArgumentNotNull(value, nameof(value));

                _directory = value;
            }
        }
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public ReportViewInstance View => Directory?.CurrentView;

        /// <summary>
        /// Added to the filter section after the user filter and applied regardless of
        /// SectionFilterEnabled. ClearDirectory sets it back to null.
        /// </summary>
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public Filter InternalFilter { get; set; }
        /// <summary>
        /// Sort entries placed before SectionOrderBy in CreateContext. Unlike those, they are not
        /// gated by SectionOrderByEnabled.
        /// </summary>
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public IList<ListReportContextColumnOrder> InternalOrderBy { get; set; }
        /// <summary>
        /// Extra data locations appended after the user columns. Both internal location lists are
        /// emptied by ClearDirectory.
        /// </summary>
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public IList<ReportViewColumnLocation> InternalData { get; }
        [IgnoreDataMember]
        [UIBrowsable(false)]
        internal IList<ReportViewColumnLocation> InternalDataForColumns { get; }

        [UIBrowsable(false)]
        public string ViewName
        {
            // With a view attached, the view's name wins and the stored value is ignored. The
            // setter only changes the stored value.
            get => View != null ? View.Name : _listName;
            set => _listName = value;
        }
        [UIBrowsable(false)]
        public object ViewLayout { get; set; }

        [UIBrowsable(false)]
        public ObservableListCollection<ListReportContextArgument> Arguments { get; }

        [UIGroup("Settings/Columns")]
        [UIList(ViewType = UIListViewType.View, AddCommand = "AddColumn", ReadOnly = false, Editable = false)]
        public virtual IList<ListReportContextColumnSettings> SectionData { get; }
        [UIGroup("Settings/Order")]
		[UIAccess(nameof(SectionOrderByEnabled))]
        [UIList(ViewType = UIListViewType.View, AddCommand = "AddOrderBy", ReadOnly = false, Editable = false)]
        public IList<ListReportContextColumnOrder> SectionOrderBy { get; }
        [UIGroup("Settings/Filter")]
        [UILayout(0, 0, RowSizeMode = SizeMode.FillParent)]
        [UILabel(false)]
		[UIAccess(nameof(SectionFilterEnabled))]
        [UIEditor(typeof(FilterDesignerControl), nameof(FilterDesignerControl.Filter))]
        public ListReportContextFilter SectionFilter
        {
            get => _sectionFilter;
            set
            {
                // Null is replaced by an empty filter so ClearDirectory and CloneData can
                // dereference SectionFilter without checks.
                if (value == null)
                    value = new ListReportContextFilter();

                SetValue(nameof(SectionFilter), ref _sectionFilter, value);
            }
        }
        [UIBrowsable(false)]
        [UIGroup("Settings/Group")]
        [UIList(ViewType = UIListViewType.View, AddCommand = "AddGroupBy", ReadOnly = false, Editable = false)]
        public IList<ListReportContextColumnGroup> SectionGroupBy { get; }
        [UIGroup("Settings/View")]
        [UILayout(113)]
        [UILabel(false)]
        public virtual ListReportContextViewSettings ViewSettings
		{
			get => GetOrCreateChild(ref _viewSettings);
			set => SetValue(nameof(ViewSettings), ref _viewSettings, value);
		}
        [UIBrowsable(false)]
        public IList<ListReportContextChart> Charts { get; }
        [UIBrowsable(false)]
        public IList<ListReportContextPivot> Pivots { get; }

		/// <summary>
		/// Free-form per-instance storage that is neither serialized nor copied by CloneData.
		/// </summary>
		[IgnoreDataMember]
		[UIBrowsable(false)]
        public IDictionary<string, object> Bag { get; } = new Dictionary<string, object>();

		/// <summary>
		/// When false, CreateContext skips the user sort entries, while internal ones still apply.
		/// The filter flag below does the same for SectionFilter.
		/// </summary>
		[IgnoreDataMember]
		[UIBrowsable(false)]
		public bool SectionOrderByEnabled { get; set; } = true;
		[IgnoreDataMember]
		[UIBrowsable(false)]
		public bool SectionFilterEnabled { get; set; } = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Every collection is created here, so all of them are non-null on any instance. The
        /// filter is assigned through its setter.
        /// </summary>
        public ListReportContext()
		{
			InternalData = new List<ReportViewColumnLocation>();
			InternalDataForColumns = new List<ReportViewColumnLocation>();
			InternalOrderBy = new List<ListReportContextColumnOrder>();

			Arguments = new NotifyChildCollection<ListReportContextArgument>(this);
			SectionData = new NotifyChildCollection<ListReportContextColumnSettings>(this);
			SectionOrderBy = new NotifyChildCollection<ListReportContextColumnOrder>(this);
			SectionGroupBy = new NotifyChildCollection<ListReportContextColumnGroup>(this);

			SectionFilter = new ListReportContextFilter();

            Charts = new ChildCollection<ListReportContextChart>(this);
			Pivots = new ChildCollection<ListReportContextPivot>(this);
		}
        public ListReportContext(ReportViewExplorer directory) : this()
		{
            Guard.ArgumentNotNull(directory, nameof(directory));

			Initialize(directory);
		}

        #endregion

        #region Instance members

        /// <summary>
        /// Attaches the context to an explorer, first detaching any previous one via
        /// ClearDirectory, then imports the arguments declared by the view's structure definition.
        /// An argument whose name already exists is left as is, so repeated calls keep existing
        /// values and add no duplicates. For example, with $0 present and a definition declaring $0
        /// and $1, only $1 is added.
        /// </summary>
        public void Initialize(ReportViewExplorer directory)
		{
            if (Directory != null)
                ClearDirectory();

            Directory = directory;

            // Arguments
            var a = View.Definition.BuildStructureDefinition;
            if (a != null)
            {
                foreach (var argument in a.Arguments)
                    if (GetArgument(argument.Name) == null)
                        Arguments.Add(new ListReportContextArgument { Name = argument.Name, DisplayName = argument.DisplayName, Type = argument.Type });
            }
		}
        /// <summary>
        /// Drops the explorer and all runtime-only state. It then asks every column, sort and group
        /// item, and the left operand of every filter conditional, to reset its cache, so nothing
        /// computed against the old directory survives a re-Initialize.
        /// </summary>
        internal void ClearDirectory()
        {
            // Written to the field because the Directory setter rejects null.
            _directory = null;

            InternalFilter = null;
            InternalData.Clear();
            InternalDataForColumns.Clear();
            InternalOrderBy.Clear();

            foreach (var item in SectionData)
                item.CallResetCache();
            foreach (var item in SectionOrderBy)
                item.CallResetCache();
            foreach (var item in SectionGroupBy)
                item.CallResetCache();
            foreach (var item in SectionFilter.GetAllConditionals())
                item.OperandLeft?.CallResetCache();
        }

		/// <summary>
		/// Builds the data context in a fixed order: the primary key location first, then user
		/// columns, then InternalData and InternalDataForColumns. Internal sort entries come before
		/// user ones, and the user filter comes before InternalFilter. Needs an attached directory,
		/// since Directory and View are read without null checks.
		/// </summary>
		public ListReportDataContext CreateContext()
        {
            var r = new ListReportDataContext(View) { Owner = this };

            // Arguments
            foreach (var item in Arguments)
            {
                // Only arguments flagged as view arguments are passed to the data context.
                if (!item.IsViewArgument)
                    continue;

                r.Arguments[item.Name] = item.Value;
            }

            // Section data
            var pkLocation = Directory.GetPrimaryKey();
            if (pkLocation != null)
                r.DataSection.Add(pkLocation);

            foreach (var item in SectionData)
            {
                // Location
                if (item.ColumnLocation != null)
                    r.DataSection.Add(item.ColumnLocation, null, item.CustomColumnDisplayName);
            }

            foreach (var item in InternalData)
                r.DataSection.Add(item);
            foreach (var item in InternalDataForColumns)
                r.DataSection.Add(item);

            // Section order by
            foreach (var item in InternalOrderBy)
            {
                if (item.ColumnLocation != null)
                    r.OrderBySection.Add(item.ColumnLocation, item.SortDescending);
            }
            if (SectionOrderByEnabled)
            {
                foreach (var item in SectionOrderBy)
                {
                    if (item.ColumnLocation != null)
                        r.OrderBySection.Add(item.ColumnLocation, item.SortDescending);
                }
            }

            // Section filter
			if (SectionFilterEnabled && SectionFilter != null)
				r.FilterSection.Add(SectionFilter.CreateFilter());
			if (InternalFilter != null)
				r.FilterSection.Add(InternalFilter);

            return r;
        }

		/// <summary>
		/// Picks the first free name of the form $n, starting from the current count. With $0 and
		/// $1 present it tries $2, which is free, giving name $2 and display name Argument 2. With
		/// $0 and $2 present it skips $2 and returns $3 with Argument 3, because i has already
		/// moved past the tried number.
		/// </summary>
		public ListReportContextArgument AddArgument()
		{
			var i = Arguments.Count;
            string name = null;
			do
			{
                name = "$" + i;
				i++;
			} while (Arguments.Any(x => x.Name == name));

			var argument = new ListReportContextArgument { Name = name, DisplayName = "Argument " + (i - 1) };
			Arguments.Add(argument);

			return argument;
		}
        /// <summary>
        /// Lookup is by exact, case-sensitive name, and the first match wins.
        /// </summary>
        internal ListReportContextArgument GetArgument(string name)
        {
            return Arguments.FirstOrDefault(x => x.Name == name);
        }
        /// <summary>
        /// Returns null both for an unknown name and for an argument whose value is null.
        /// </summary>
        internal object GetArgumentValue(string name)
        {
            var argument = GetArgument(name);
            if (argument == null)
                return null;

            return argument.Value;
        }

		internal void CallModelChanged()
		{
			OnModelChanged();
		}

		#endregion

		#region Clone

		/// <summary>
		/// Copies the persisted sections item by item through each item's CloneData. Directory, the
		/// Internal* lists and Bag are not copied, and the two enabled flags start at their
		/// defaults, so the clone needs Initialize before CreateContext. ViewName copies the
		/// effective name, so a clone of an attached context stores the view's name.
		/// </summary>
		internal override ListReportContextElement CloneData()
		{
			var c = new ListReportContext();

			c.ViewName = ViewName;
			c.ViewLayout = ViewLayout;
			c.ViewSettings = (ListReportContextViewSettings)ViewSettings.CloneData();
			c.SectionFilter = (ListReportContextFilter)SectionFilter.CloneData();

			foreach (var item in Arguments)
				c.Arguments.Add((ListReportContextArgument)item.CloneData());
			foreach (var item in SectionData)
				c.SectionData.Add((ListReportContextColumnSettings)item.CloneData());
			foreach (var item in SectionOrderBy)
				c.SectionOrderBy.Add((ListReportContextColumnOrder)item.CloneData());
			foreach (var item in SectionGroupBy)
				c.SectionGroupBy.Add((ListReportContextColumnGroup)item.CloneData());
			foreach (var item in Charts)
				c.Charts.Add((ListReportContextChart)item.CloneData());
			foreach (var item in Pivots)
				c.Pivots.Add((ListReportContextPivot)item.CloneData());

			return c;
		}

		#endregion

		public override string ToString()
        {
            return "Grid Context Settings";
        }

        /// <summary>
        /// When the view metadata supplies a template with a GridContext, that same instance is
        /// attached to the new explorer and returned, not a copy. Otherwise a fresh context bound
        /// to the explorer is returned.
        /// </summary>
        public static ListReportContext CreateDefault(ReportUnit unit, string viewName)
		{
            var ex = new ReportViewExplorer(unit, viewName);

            var t = ex.CurrentView.Definition.Metadata.CreateReportTemplate();
            if (t?.GridContext != null)
            {
                t.GridContext.Initialize(ex);
                return t.GridContext;
            }
            else
                return new ListReportContext(ex);
		}

		#region Obsolete

		/// <summary>
		/// Forwards to Initialize and is hidden from editor completion.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete]
		public void Initalize(ReportViewExplorer directory) => this.Initialize(directory);

		#endregion
	}
}
