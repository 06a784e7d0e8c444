/*
 * Filter definition for a report context, built as a tree of ListReportContextFilterGroup nodes
 * under Root. CreateFilter delegates to the root group. GetAllConditionals flattens the tree into
 * its condition nodes. Cloning deep-copies the tree.
 */
using System.Collections.Generic;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;
using FenraNix.Reports.Expressions;
using FenraNix.Utils;
using Filter = FenraNix.Reports.Expressions.Filter;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextFilter : ListReportContextElement
    {
        #region Properties

        private ListReportContextFilterGroup _root;
        public ListReportContextFilterGroup Root
        {
            get => _root;
            set => this.SetValue(nameof(Root), ref _root, value);
        }

        #endregion
        #region Constructors

        public ListReportContextFilter()
        {
            // Starts with an empty group, so Root is non-null unless it is later set to null.
            this.Root = new ListReportContextFilterGroup();
        }

        #endregion
        #region Methods

        public IEnumerable<ListReportContextFilterCondition> GetAllConditionals()
        {
            // Lazy, iterative traversal with a stack. Conditions in a group come out in order, but
            // nested groups are visited afterwards in reverse push order, so the output is not in
            // document order. Nodes of any other type are skipped.
            var stack = new Stack<ListReportContextFilterGroup>();
            stack.Push(this.Root);

            while (stack.Count > 0)
            {
                var group = stack.Pop();
                foreach (var node in group.Childs)
                {
                    if (node is ListReportContextFilterGroup)
                        stack.Push((ListReportContextFilterGroup)node);
                    else if (node is ListReportContextFilterCondition)
                        yield return (ListReportContextFilterCondition)node;
                }
            }
        }
        public Filter CreateFilter()
        {
            return this.Root.CreateFilter();
        }
        internal override ListReportContextElement CloneData()
        {
            var ret = (ListReportContextFilter)base.CloneData();
            // The base copy is shallow, so without this the clone would share its group tree with
            // the original.
            ret.Root = (ListReportContextFilterGroup)this.Root?.CloneData();
            return ret;
        }

        #endregion
    }
}
