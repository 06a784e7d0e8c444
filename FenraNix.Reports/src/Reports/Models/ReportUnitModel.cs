/*
 * Holds the editable content of a report unit for a designer window: child collections of views,
 * scripts, icons and dictionaries, each owned by this model and checked for unique names.
 * Assigning UnitBase derives the prefix for this unit's names and swaps in a fresh read-only view
 * model for the base unit shown in the Base tab. The internal providers and actions carry
 * data-source, link, initialization and commit hooks that the model only stores.
 */
using FenraNix.DB;
using System;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.Reports.Data;
using FenraNix.Reports.UI.Controllers;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using System.ComponentModel;
using System.Runtime.Serialization;
using FenraNix.UI.ComponentModel;

namespace FenraNix.Reports.Models
{
    [Serializable]
    [UIController(typeof(UnitDesignerController))]
    [UIWindowLayout(MinWidth = 1050, MinHeight = 800)]
    [UIWindow(UIWindowType.Window)]
    public class ReportUnitModel : BaseModel
    {
        [UIGroup]
        [UILayout(27)]
        public string GroupTabs => "Tabs";

        [UIGroup("GroupTabs", true)]
        [UILayout(29)]
        public string GroupTabsViews => "Views";

        [UIGroup("GroupTabs", true)]
        [UILayout(31)]
        public string GroupTabsDictionaries => "Dictionaries";

        [UIGroup("GroupTabs", true)]
        [UILayout(33)]
        public string GroupTabsIcons => "Icons";

        [UIGroup("GroupTabs", true)]
        [UILayout(35)]
        public string GroupTabsTypes => "Types";

        [UIGroup("GroupTabs", true)]
        [UILayout(37)]
        public string GroupTabsBase => "Base";


        private ReportUnit _unitBase;
        [IgnoreDataMember, Browsable(false)]
        public ReportUnit UnitBase
        {
            get => _unitBase;
            set
            {
                // Reassigning the same unit does nothing, so the existing Base view model and its
                // cached lists are kept.
                if (_unitBase != value)
                {
                    _unitBase = value;
                    // The prefix is one level above the base: a base at Level 2 gives "U3_".
                    // Clearing the unit clears both the prefix and Base.
                    UnitPrefix = value == null ? null : $"U{value.Level + 1}_";
                    Base = value == null ? null : new ReportUnitBaseViewModel();
                }
            }
        }

        [IgnoreDataMember, Browsable(false)]
        public string UnitPrefix { get; private set; }

        /// <summary>
        /// Names must be unique across views, while a repeated DisplayName only raises a warning.
        /// </summary>
        [UIList(ViewType = UIListViewType.ListView, ShowMenu = true, ShowFind = true)]
        [UIRecursiveValidation]
        [Unique(PropertyName = "Name")]
        [Unique(PropertyName = "DisplayName", InvalidState = DataStateType.Warning)]
        [UIGroup("GroupTabsViews")]
        public ChildCollection<ReportViewModel> Views { get; }

        [UIList(ViewType = UIListViewType.ListView, ShowMenu = true, ShowFind = false)]
        [UIRecursiveValidation]
        [Unique(PropertyName = "Name")]
        [UIGroup("GroupTabsTypes")]
        public ChildCollection<ScriptModel> Scripts { get; }

        [UIList(ViewType = UIListViewType.ListView, ShowMenu = true, ShowFind = false)]
        [UIRecursiveValidation]
        [Unique(PropertyName = "Name")]
        [UIGroup("GroupTabsIcons")]
        public ChildCollection<IconModel> Icons { get; }

        [UIList(ViewType = UIListViewType.ListView, ShowMenu = true, ShowFind = false)]
        [UIRecursiveValidation]
        [Unique(PropertyName = "Name")]
        [UIGroup("GroupTabsDictionaries")]
        public ChildCollection<DictionaryModel> Dictionaries { get; }

        private ReportUnitBaseViewModel _reportUnitBaseViewModel;
        [UILayout(90)]
        [IgnoreDataMember]
        [UILabel(Show = false)]
        [UIGroup("GroupTabsBase")]
        public ReportUnitBaseViewModel Base
        {
            get => _reportUnitBaseViewModel;
            private set => SetValue(nameof(Base), ref _reportUnitBaseViewModel, value);
        }

        #region Internal

        /// <summary>
        /// Assigned from inside the assembly and only stored here; this class never reads them
        /// itself.
        /// </summary>
        internal IReportDataSourceProvider SourceProvider { get; set; }
        internal IDbLinkProvider LinkProvider { get; set; }
        internal Action<ReportUnit> UnitInitializer { get; set; }
        internal Action<ReportUnitModel> CommitAction { get; set; }

        #endregion


        /// <summary>
        /// Adds no behaviour of its own; it only binds the collection to its owning unit model.
        /// </summary>
        private class ViewCollection : ChildCollection<ReportViewModel>
        {
            public ViewCollection(ReportUnitModel owner) : base(owner)
            { }
        }


        /// <summary>
        /// All four collections are created here with this model as owner, and since the properties
        /// are get-only they are never replaced.
        /// </summary>
        public ReportUnitModel()
        {
            // Childs
            Views = new ViewCollection(this);
            Scripts = new ChildCollection<ScriptModel>(this);
            Icons = new ChildCollection<IconModel>(this);
            Dictionaries = new ChildCollection<DictionaryModel>(this);
        }


        public override string ToString()
        {
            // Shows the display name registered for the runtime type, not any unit data.
            return UIMemberDisplayDescriptorProvider.GetDescriptor(GetType()).DisplayName;
        }
    }
}
