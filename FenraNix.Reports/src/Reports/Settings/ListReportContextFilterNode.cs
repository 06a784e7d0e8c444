/*
 * Base for nodes of a filter tree: each node states whether it is enabled, builds its own Filter,
 * and can read report arguments from the nearest enclosing ListReportContext.
 */
using System.Runtime.Serialization;
using FenraNix.Reports.Expressions;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Settings
{
    public abstract class ListReportContextFilterNode : ListReportContextElement
    {
        #region Properties

        /// <summary>
        /// Null when the node's parent is not a group.
        /// </summary>
        [IgnoreDataMember]
        [UIBrowsable(false)]
        public ListReportContextFilterGroup ParentGroup => Parent as ListReportContextFilterGroup;
        public abstract bool Enabled { get; }

        #endregion
        #region Ctor
        #pragma warning disable IDE1006 // Naming Styles
        internal ListReportContextFilterNode()
        #pragma warning restore IDE1006 // Naming Styles
        {
        }
        #endregion
        #region Methods

        public abstract Filter CreateFilter();
        /// <summary>
        /// Returns null when no ListReportContext encloses the node.
        /// </summary>
        protected ListReportContextArgument GetArgument(string name)
        {
            var view = GetParent<ListReportContext>();
            if (view == null)
                return null;

            return view.GetArgument(name);
        }
        /// <summary>
        /// Returns null both for an unknown argument and for one whose value is null.
        /// </summary>
        protected object GetArgumentValue(string name)
        {
            var item = GetArgument(name);
            if (item == null)
                return null;
            return item.Value;
        }

        #endregion
    }
}
