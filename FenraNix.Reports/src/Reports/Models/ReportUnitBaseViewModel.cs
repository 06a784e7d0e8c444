/*
 * Exposes the base unit of a report unit model as read-only tabs, reading views and dictionaries
 * lazily from the unit's providers and wrapping each item in a child view model. The unit is
 * reached through the parent ReportUnitModel's UnitBase, so the lists and the level text depend on
 * this node being attached to that parent.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI.Components;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI;

namespace FenraNix.Reports.Models
{
    public class ReportUnitBaseViewModel : TreeRelationObjectBase
    {
        private IList<ReportUnitBaseViewViewModel> _lists;
        private IList<ReportUnitBaseDictionaryViewModel> _dictionaries;

        internal ReportUnitModel Parent => base.Parent as ReportUnitModel;
        internal ReportUnit Unit => Parent?.UnitBase;

        /// <summary>
        /// The tab properties' names act as keys: the child groups name GroupTabs as their parent,
        /// and the list properties name the tab they belong in.
        /// </summary>
        [UIGroup]
        [UILayout(16)]
        public string GroupTabs => "Tabs";

        [UIGroup("GroupTabs", true)]
        [UILayout(18)]
        public string GroupTabsViews => "Views";

        [UIGroup("GroupTabs", true)]
        [UILayout(20)]
        public string GroupTabsDictionaries => "Dictionaries";

        [UIGroup("GroupTabs", true)]
        [UILayout(22)]
        public string GroupTabsIcons => "Icons";

        [UIGroup("GroupTabs", true)]
        [UILayout(24)]
        public string GroupTabsTypes => "Types";

        [UIGroup("GroupTabs", true)]
        [UILayout(26)]
        public string GroupTabsBase => "Base";


        [UIStatic]
        [UILabel(Show = false)]
        [UILayout(29)]
        public string Level => $"Base unit with level {Unit.Level}.";

        /// <summary>
        /// Built on first read and then cached; if Unit is null at that moment, an empty array is
        /// cached instead. Each provider item is wrapped in a new view model that SetChild
        /// registers under this node, and the selectors read the wrapped item back from each view
        /// model.
        /// </summary>
        [UIList(ViewType = UIListViewType.ListView, ReadOnly = true, Editable = false, ShowMenu = false, ShowFind = true)]
        [UIGroup("GroupTabsViews")]
        public IList<ReportUnitBaseViewViewModel> Views => _lists ?? (_lists = Unit != null ? Unit.ViewDefinitionProvider.ToList().ToTransformProxyList(x => { var m = new ReportUnitBaseViewViewModel(x); SetChild(m, true); return m; }, x => x.List, x => x.List) : Array.Empty<ReportUnitBaseViewViewModel>());

        /// <summary>
        /// Items from DictionaryProvider are cast to ReportDictionary, so an item of any other type
        /// throws InvalidCastException.
        /// </summary>
        [UIControlSetting("ShowBorder", false)]
        [UIList(ViewType = UIListViewType.DataGrid, ReadOnly = true, Editable = false, ShowMenu = false)]
        [UIGroup("GroupTabsDictionaries")]
        public IList<ReportUnitBaseDictionaryViewModel> Dictionaries => _dictionaries ?? (_dictionaries = Unit != null ? Unit.DictionaryProvider.ToList().ToTransformProxyList(x => { var m = new ReportUnitBaseDictionaryViewModel((ReportDictionary)x); SetChild(m, true); return m; }, x => x.Dictionary, x => x.Dictionary) : Array.Empty<ReportUnitBaseDictionaryViewModel>());


        public ReportUnitBaseViewModel()
        { }
    }
}
