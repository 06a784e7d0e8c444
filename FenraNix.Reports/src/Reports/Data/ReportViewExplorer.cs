using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// A directory over a view instance: its columns, and as child directories the views reached
    /// through its foreign keys and the inner lists of its build structure. A column path joins
    /// the directory names below the root with dots, e.g. "Customer.Name".
    /// </summary>
    public class ReportViewExplorer
    {
        private List<ReportViewExplorer> m_childs;

        public ReportViewInstance CurrentView { get; }
        public ReportUnit Unit => CurrentView.Unit;
        public ReportViewExplorer Parent { get; }
        public ReportViewExplorer Root => Parent == null ? this : Parent.Root;
        public ReportViewParentRelationType ParentRelationType { get; }
        /// <summary>
        /// The foreign key column name, or the inner list alias, this directory was opened from.
        /// </summary>
        public string ParentRelationValue { get; }

        /// <summary>
        /// The name of this directory in a column path; the root is named after its view.
        /// </summary>
        public string Directory => Parent == null ? CurrentView.Name : ParentRelationValue;
        public string RelativePath => Parent == null ? string.Empty : string.IsNullOrEmpty(Parent.RelativePath) ? Directory : Parent.RelativePath + "." + Directory;
        public string FullPath => Parent == null ? CurrentView.FullName : Parent.FullPath + "." + Directory;
        public string OldFullPath => Parent == null ? string.Empty : Parent.OldFullPath + "/" + Directory;

        /// <summary>
        /// The explorers from the root down to this one, inclusive.
        /// </summary>
        public IEnumerable<ReportViewExplorer> Path => CollectionHelper.Recursive(this, x => x.Parent).Reverse();

        public ReportViewColumnLocation CurrentViewKey => GetPrimaryKey();

        public ReportViewExplorer(ReportUnit unit, string viewName) : this(unit.GetView(viewName))
        {
        }
        public ReportViewExplorer(ReportUnit unit, ReportViewDefinition view) : this(unit.GetView(view))
        {
        }
        public ReportViewExplorer(ReportViewInstance view) : this(null, view, ReportViewParentRelationType.None, null)
        {
        }
        private ReportViewExplorer(ReportViewExplorer parent, ReportViewInstance view, ReportViewParentRelationType parentRelationType, string parentRelationValue)
        {
            Guard.ArgumentNotNull(view, nameof(view));

            Parent = parent;
            CurrentView = view;
            ParentRelationType = parentRelationType;
            ParentRelationValue = parentRelationValue;
        }

        /// <summary>
        /// Turns a column path of the old "/"-separated form into the dotted form.
        /// </summary>
        public static string CorrectColumnName(string columnName)
        {
            return columnName?.TrimStart('/').Replace('/', '.');
        }

        public IEnumerable<ReportViewColumnLocation> GetColumns()
        {
            return CurrentView.Definition.Columns.Select(x => new ReportViewColumnLocation(this, x));
        }
        public ReportViewColumnLocation GetColumn(ReportViewColumn column)
        {
            return column == null ? null : new ReportViewColumnLocation(this, column);
        }
        /// <summary>
        /// Finds a column by its path relative to this directory; null when a step is missing.
        /// </summary>
        public ReportViewColumnLocation GetColumn(string columnPath)
        {
            var parts = CorrectColumnName(columnPath).Split('.');
            var directory = this;
            for (var i = 0; i < parts.Length - 1 && directory != null; i++)
                directory = directory.GetChilds().FirstOrDefault(x => x.Directory == parts[i]);

            return directory?.GetColumn(directory.CurrentView.Definition.Columns[parts[parts.Length - 1]]);
        }
        public ReportViewColumnLocation GetPrimaryKey()
        {
            return GetColumn(CurrentView.Definition.Key);
        }
        /// <summary>
        /// The column the metadata names as display column, else none.
        /// </summary>
        public ReportViewColumnLocation GetDisplayColumn()
        {
            var name = CurrentView.Definition.Metadata.DefaultDisplayPropertyName;
            return string.IsNullOrEmpty(name) ? null : GetColumn(CurrentView.Definition.Columns[name]);
        }

        /// <summary>
        /// Views reached through the foreign keys, then the inner lists of the build structure.
        /// Created once, so a path always yields the same explorers.
        /// </summary>
        public IEnumerable<ReportViewExplorer> GetChilds()
        {
            if (m_childs == null)
            {
                var childs = new List<ReportViewExplorer>();
                foreach (var foreignKey in CurrentView.Definition.ForeignKeys)
                    childs.Add(new ReportViewExplorer(this, Unit.GetView(foreignKey.TargetViewName), ReportViewParentRelationType.ForeignKey, foreignKey.Property.Name));

                if (CurrentView.BuildStructure != null && !CurrentView.IsTemplate)
                {
                    foreach (var tree in CurrentView.BuildStructure.SimpleListRelationForestBase)
                        foreach (var node in tree.GetPreOrder())
                            childs.Add(new ReportViewExplorer(this, Unit.GetView(node.Value.View), ReportViewParentRelationType.InnerList, node.Value.Alias));

                    foreach (var complex in CurrentView.GetComplexListInstances())
                        childs.Add(new ReportViewExplorer(this, complex.Item2, ReportViewParentRelationType.InnerList, complex.Item1.Alias));
                }

                m_childs = childs;
            }

            return m_childs;
        }
        public IEnumerable<ReportViewExplorer> GetChildsForTree()
        {
            return GetChilds();
        }

        public override bool Equals(object obj)
        {
            return obj is ReportViewExplorer other && other.CurrentView == CurrentView && other.FullPath == FullPath;
        }
        public override int GetHashCode()
        {
            return FullPath.GetHashCode();
        }
        public override string ToString()
        {
            return FullPath;
        }
    }
}
