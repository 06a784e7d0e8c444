namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The type of the relation between a view and its parent.
    /// </summary>
    public enum ReportViewParentRelationType
    {
        /// <summary>
        /// No relation.
        /// </summary>
        None,
        /// <summary>
        /// Relation through a foreign key.
        /// </summary>
        ForeignKey,
        /// <summary>
        /// Relation through an inner list.
        /// </summary>
        InnerList,
        /// <summary>
        /// Relation through a variant.
        /// </summary>
        Variant,
        /// <summary>
        /// Relation through an extension.
        /// </summary>
        Extension
    }
}
