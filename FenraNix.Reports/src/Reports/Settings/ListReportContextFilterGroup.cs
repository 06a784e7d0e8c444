/*
 * Groups filter nodes under And, Or, Not And or Not Or, and can switch the whole group on or off
 * from a report argument. CreateFilter asks each child for its filter, joins the results, and
 * negates them for the Not variants. Children live in a collection owned by the group, which
 * reports every change back to the group. Cloning rebuilds that collection around the copy.
 */
using System;
using System.Linq;
using FenraNix.Collections.ObjectModel;
using FenraNix.Reports.Expressions;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextFilterGroup : ListReportContextFilterNode
    {
        #region Fields

        private ListReportContextFilterGroupType _groupType;
        private string _conditionArgumentName;
        private TreeRelationObjectBase.ChildCollection<ListReportContextFilterNode> _childs;
        private bool _reverseEnabled;

        #endregion
        #region Properties

        public ListReportContextFilterGroupType GroupType
        {
            get => _groupType;
            set => SetValue(nameof(GroupType), ref _groupType, value);
        }
        /// <summary>
        /// Created on first access and bound to this group as its owner.
        /// </summary>
        public ObservableListCollection<ListReportContextFilterNode> Childs => _childs ?? (_childs = new ChildCollection(this));
        public string ConditionArgumentName
        {
            get => _conditionArgumentName;
            set => SetValue(nameof(ConditionArgumentName), ref _conditionArgumentName, value);
        }
        /// <summary>
        /// Null when no name is set, no context is found, or the context has no argument with that
        /// name.
        /// </summary>
        public ListReportContextArgument ConditionArgument
        {
            get
            {
                if (string.IsNullOrEmpty(ConditionArgumentName) || GetContext() is not { } context)
                    return null;
                return context.GetArgument(ConditionArgumentName);
            }
        }
        public bool ReverseEnabled
        {
            get => _reverseEnabled;
            set => SetValue(nameof(ReverseEnabled), ref _reverseEnabled, value);
        }
        /// <summary>
        /// When the named argument is found, its value is converted to bool, with false as the
        /// fallback, and ReverseEnabled inverts the result. For example, a value of true with
        /// ReverseEnabled gives false. Without a name, or when the lookup finds nothing, the group
        /// stays enabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (!string.IsNullOrEmpty(ConditionArgumentName) && GetArgument(ConditionArgumentName) is { } arg)
                {
                    var enabled = DataHelper.TryChangeTypeDefault(arg.Value, false);
                    if (ReverseEnabled)
                        enabled = !enabled;

                    return enabled;
                }
                return true;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// A disabled group contributes null. Child results go to Filter.And or Filter.Or in child
        /// order, including any null from a child that could not build a filter. NotAnd and NotOr
        /// wrap the combined result in Filter.Not.
        /// </summary>
        public override Filter CreateFilter()
        {
            if (!Enabled)
                return null;

            var and = GroupType == ListReportContextFilterGroupType.And || GroupType == ListReportContextFilterGroupType.NotAnd;
            var not = GroupType == ListReportContextFilterGroupType.NotAnd || GroupType == ListReportContextFilterGroupType.NotOr;

            var filter = and
                ? Filter.And(Childs.Select(i => i.CreateFilter()))
                : Filter.Or(Childs.Select(i => i.CreateFilter()));
            if (not)
                filter = Filter.Not(filter);

            return filter;
        }

        public string GetGroupTypeString() => GetGroupTypeString(GroupType);
        /// <summary>
        /// Display text for each group type; other values throw NotSupportedException.
        /// </summary>
        public static string GetGroupTypeString(ListReportContextFilterGroupType value)
        {
            switch (value)
            {
                case ListReportContextFilterGroupType.And: return "And";
                case ListReportContextFilterGroupType.Or: return "Or";
                case ListReportContextFilterGroupType.NotAnd: return "Not And";
                case ListReportContextFilterGroupType.NotOr: return "Not Or";
                default: throw new NotSupportedException();
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// The copy gets a new child collection owned by itself, filled with clones of each child,
        /// so the two groups share neither the collection nor its nodes.
        /// </summary>
        internal override ListReportContextElement CloneData()
#pragma warning restore IDE1006 // Naming Styles
        {
            var result = (ListReportContextFilterGroup)base.CloneData();
            result._childs = new ChildCollection(result);
            result._childs.AddRange(Childs.Select(x => (ListReportContextFilterNode)x.CloneData()));
            return result;
        }

        #endregion

        #region Child Collection

        /// <summary>
        /// After the base handling, every collection change is forwarded to the owning group's
        /// CallModelChanged. Adding, removing or replacing a child therefore reaches the group.
        /// </summary>
        private class ChildCollection : NotifyChildCollection<ListReportContextFilterNode>
        {
            #region Ctor

            public ChildCollection(ListReportContextFilterGroup owner)
                : base(owner)
            {
            }

            #endregion
            #region Methods

            protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                base.OnCollectionChanged(e);
                ((ListReportContextFilterGroup)Owner).CallModelChanged();
            }

            #endregion
        }
        #endregion
    }
}
