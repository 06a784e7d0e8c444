using FenraNix.DataStructures;
using FenraNix.Reports.Logic;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Model for build structure (tree or forest) for a view.
    /// The source of the tree creation are also source lists (<see cref="ListSqlDataSource"/>), 
    /// that are used to indicate the exact display column and which of the referenced lists (regarding build structure) 
    /// has order and filters specified (in addition to the order and filters of the root list).
    /// </summary>
    public enum ReportViewBuildStructureType
    {
        /// <summary>
        /// Default, view is not a tree or forest.
        /// </summary>
        None,
        /// <summary>
        /// The root tree. When using a flat record structure as a data source, with the display of hierarchy information included.
        /// </summary>
        Tree,
        /// <summary>
        /// Provides a forest (contains a tree of a specified referenced list). When using a flat record structure as a data source, with the display of hierarchy information included.
        /// </summary>
        Forest,
    }
}
