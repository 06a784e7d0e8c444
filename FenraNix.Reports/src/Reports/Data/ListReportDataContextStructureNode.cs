/*
 * Defines one node of the report join structure: a list joined to a parent list by a foreign key,
 * holding a source item and any extension items, each with its own alias. The structure class
 * creates nodes and calls GetItem and AddExtensionList on them while it walks and merges paths.
 * Extension items carry an alias map that translates a list's build-structure aliases into the
 * aliases used in the combined structure. The in-use flag separates nodes that are needed from
 * optional ones that were never marked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContextStructureNode
    {
        #region Fields

        /// <summary>
        /// Set through IsInUse by the structure class; it has no effect on base-list nodes.
        /// </summary>
        private bool _isInUse;
        /// <summary>
        /// Backing list behind the read-only Extensions view; only AddExtensionList appends to it.
        /// </summary>
        private readonly List<ExtensionItem> m_extensionLists = new List<ExtensionItem>();

        #endregion

        #region Properties

        public ReportViewInstance ParentList { get; }
        public ReportViewForeignKey ParentForeignKey { get; }

        public SourceItem Source { get; }
        public IList<ExtensionItem> Extensions { get; }
        /// <summary>
        /// Yields the source first, then the extensions in the order they were added.
        /// </summary>
        public IEnumerable<Item> Items
        {
            get
            {
                yield return this.Source;
                foreach (var i in this.Extensions)
                    yield return i;
            }
        }

        public bool IsPartOfBaseList { get; }
        public bool IsInUse
        {
            // Base-list nodes report true whatever value was set.
            get => this.IsPartOfBaseList || this._isInUse;
            internal set => this._isInUse = value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The structure class passes a null parent list and key for tree roots; realAlias must
        /// pass the member-name check.
        /// </summary>
        internal ListReportDataContextStructureNode(ReportViewInstance list, ReportViewInstance parentList, ReportViewForeignKey parentForeignKey, string realAlias, bool isPartOfBaseList)
        {
            Guard.ArgumentNotNull(list, nameof(list));
            Guard.ArgumentIsValidMemberName(realAlias, nameof(realAlias));

            this.ParentList = parentList;
            this.ParentForeignKey = parentForeignKey;

            this.Source = new SourceItem(this, list, realAlias);
            this.Extensions = new ReadOnlyCollection<ExtensionItem>(this.m_extensionLists);

            this.IsPartOfBaseList = isPartOfBaseList;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the source item when list is the node's own list, otherwise the first extension
        /// for it, or null when there is neither.
        /// </summary>
        internal Item GetItem(ReportViewInstance list)
        {
            if (list == this.Source.List)
                return this.Source;

            foreach (var item in this.Extensions)
                if (item.List == list)
                    return item;

            return null;
        }

        /// <summary>
        /// Keeps at most one extension per list: when one already exists it is returned unchanged
        /// and extensionAlias is not used.
        /// </summary>
        internal ExtensionItem AddExtensionList(ReportViewInstance extensionList, string extensionAlias)
        {
            Guard.ArgumentNotNull(extensionList, nameof(extensionList));

            var item = this.m_extensionLists.FirstOrDefault(x => x.List == extensionList);
            if (item == null)
            {
                item = new ExtensionItem(this, extensionList, extensionAlias);
                this.m_extensionLists.Add(item);
            }

            return item;
        }

        #endregion

        #region Item

        /// <summary>
        /// Binds a list to the alias it has in the structure and to the node that owns it.
        /// </summary>
        public abstract class Item
        {
            #region Properties

            public ListReportDataContextStructureNode StructureNode { get; }

            public ReportViewInstance List { get; }
            public string RealAlias { get; }

            #endregion

            #region Constructors

            internal Item(ListReportDataContextStructureNode structureNode, ReportViewInstance list, string realAlias)
            {
                Guard.ArgumentNotNull(structureNode, nameof(structureNode));
                Guard.ArgumentNotNull(list, nameof(list));
                Guard.ArgumentIsValidMemberName(realAlias, nameof(realAlias));

                this.StructureNode = structureNode;

                this.List = list;
                this.RealAlias = realAlias;
            }

            #endregion
        }
        public sealed class SourceItem : Item
        {
            #region Constructors

            internal SourceItem(ListReportDataContextStructureNode structureNode, ReportViewInstance list, string realAlias)
                : base(structureNode, list, realAlias)
            {

            }

            #endregion
        }
        public sealed class ExtensionItem : Item
        {
            #region Properties

            /// <summary>
            /// Filled by the structure class, mapping build-structure aliases to real aliases.
            /// </summary>
            public ExtensionAliasMap AliasMap { get; } = new ExtensionAliasMap();

            #endregion

            #region Constructors

            internal ExtensionItem(ListReportDataContextStructureNode structureNode, ReportViewInstance list, string realAlias)
                : base(structureNode, list, realAlias)
            {

            }

            #endregion
        }
        /// <summary>
        /// Reading an unknown alias throws ArgumentException; writing is internal and adds a new
        /// entry or overwrites an existing one.
        /// </summary>
        public sealed class ExtensionAliasMap : IEnumerable<KeyValuePair<string, string>>
        {
            public string this[string alias]
            {
                get
                {
                    var result = this.m_map.TryGetValueDefault(alias);
                    if (result == null)
                        throw new ArgumentException("Alias not found.", nameof(alias));
                    return result;
                }
                internal set => this.m_map[alias] = value;
            }

            private readonly Dictionary<string, string> m_map = new Dictionary<string, string>();

            internal ExtensionAliasMap()
            {
            }

            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                return this.m_map.GetEnumerator();
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }

        #endregion
    }
}
