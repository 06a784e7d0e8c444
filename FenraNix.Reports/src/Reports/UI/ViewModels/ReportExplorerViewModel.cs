/*
 * Builds the tree nodes of a report explorer. Each directory node expands into subdirectory nodes
 * followed by column nodes. Each column node wraps its column location in a ReportColumn holding
 * the location and its full path. The base class gives every node a display name, which is also
 * its ToString text.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.UI.ViewModels
{
    internal abstract class ReportExplorerViewModelBase : TreeRelationModelBase
    {
        public abstract string DisplayName { get; }

        /// <summary>
        /// Hides the base Parent with a typed view. It yields null when the parent is not an
        /// explorer node.
        /// </summary>
        public new ReportExplorerViewModelBase Parent => base.Parent as ReportExplorerViewModelBase;

        public override string ToString()
        {
            return DisplayName;
        }
    }

    internal class ReportExplorerDirectoryViewModel : ReportExplorerViewModelBase
    {
        private readonly ReportViewExplorer m_directory;
        private IList<ReportExplorerViewModelBase> m_children;

        public override string DisplayName => ReportDisplayHelper.GetDirectoryDisplayName(m_directory);
        public IList<ReportExplorerViewModelBase> Children
        {
            get
            {
                // Built once on first access and cached, so later changes in the directory are not
                // picked up. Subdirectories come before columns in the list.
                if (m_children == null)
                    m_children = m_directory.GetChildsForTree().Select(x => (ReportExplorerViewModelBase) new ReportExplorerDirectoryViewModel(x))
                        .Concat(m_directory.GetColumns().Select(x => new ReportColumnExplorerViewModel(x)))
                        .ToList();
                return m_children;
            }
        }

        public ReportExplorerDirectoryViewModel(ReportViewExplorer directory)
        {
            m_directory = directory;
        }
    }
    internal class ReportColumnExplorerViewModel : ReportExplorerViewModelBase
    {
        private readonly ReportViewColumnLocation m_column;

        public override string DisplayName => m_column.Property.DisplayName;
        public ReportColumn Column { get; }

        public ReportColumnExplorerViewModel(ReportViewColumnLocation column)
        {
            m_column = column;
            // The ReportColumn is created once, in the constructor, and keeps the location as its
            // Instance together with its full path.
            Column = new ReportColumn { Instance = column, FullPath = m_column.FullPath };
        }
    }
}
