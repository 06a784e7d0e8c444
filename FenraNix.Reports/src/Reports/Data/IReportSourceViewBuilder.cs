using System;
using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.ComponentModel;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines methods that allow you to set up a view column.
    /// </summary>
    public interface IReportViewColumnBuilder : IReportBuilderBase<ReportViewColumn>
    {
        /// <summary>
        /// Gets type of the column.
        /// </summary>
        Type Type { get; set; }
        /// <summary>
        /// Gets name of the column.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets display name.
        /// </summary>
        LocalizedString DisplayName { get; set; }
        /// <summary>
        /// Gets description.
        /// </summary>
        LocalizedString Description { get; set; }
        /// <summary>
        /// Gets <see cref="IReportViewColumnMetadataBuilder"/>.
        /// </summary>
        IReportViewColumnMetadataBuilder Metadata { get; }
        /// <summary>
        /// Gets delegates for data transformation.
        /// </summary>
        IReportViewColumnLogic Logic { get; set; }
        /// <summary>
        /// Gets primitives.
        /// </summary>
        IList<ReportViewColumnElement> Elements { get; }
        /// <summary>
        /// Gets column attributes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IList<Attribute> Attributes { get; set; }

        /// <summary>
        /// Adds primitive with specified values.
        /// </summary>
        /// <param name="primitiveName"></param>
        /// <param name="displayName"></param>
        /// <param name="sourceType"></param>
        /// <param name="expressionType"></param>
        /// <param name="expression"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        ReportViewColumnElement AddElement(string primitiveName, string displayName, ReportViewColumnValueSourceType sourceType, Type expressionType, string expression, ReportViewColumnPrimitiveDestination destination = ReportViewColumnPrimitiveDestination.All);
        /// <summary>
        /// Adds primitive with specified values.
        /// </summary>
        /// <param name="primitiveName"></param>
        /// <param name="primitiveDisplayName"></param>
        /// <param name="sourceType"></param>
        /// <param name="expressionType"></param>
        /// <param name="expression"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        ReportViewColumnElement AddElement(string primitiveName, LocalizedString primitiveDisplayName, ReportViewColumnValueSourceType sourceType, Type expressionType, string expression, ReportViewColumnPrimitiveDestination destination = ReportViewColumnPrimitiveDestination.All);
    }
    /// <summary>
    /// Defines methods that allow you to set up a view column metdata.
    /// </summary>
    public interface IReportViewColumnMetadataBuilder : IReportBuilderBase<ReportViewColumnMetadata>
    {
        /// <summary>
        /// Gets flag that information whether this column is required when the <see cref="IReportViewBuildStructureDefinitionBuilder.StructureType"/> is not <see cref="ReportViewBuildStructureType.None"/>.
        /// </summary>
        bool IsRequiredForRootView { get; set; }
        /// <summary>
        /// Gets flag that information whether this column is browsable.
        /// </summary>
        bool IsBrowsable { get; set; }
        /// <summary>
        /// Gets flag that information whether this column is a button and can be clicked or has a button-like behavior.
        /// </summary>
        bool IsButton { get; set; }
        /// <summary>
        /// Gets flag that information whether this column has to be placed in the data grid row header.
        /// If in row header occurs more than one icon column 
        /// </summary>
        bool IsIconOnly { get; set; }
        /// <summary>
        /// Gets flag that information whether this column is a foreign key column that contains a foreign key value of the records collection (varibale).
        /// </summary>
        bool IsForeignKey { get; set; }
        /// <summary>
        /// For the <see cref="IReportViewMetadataBuilder.RecordModelType"/> specifies the name of the default record model property to get its value.
        /// If this value not specified and the column <see cref="IReportViewColumnBuilder.Name"/> exists in the <see cref="IReportViewMetadataBuilder.RecordModelType"/> then the column name is used.
        /// </summary>
        IColumnDescriptor RecordModelProperty { get; set; }
        /// <summary>
        /// Gets name of the dictionary for content translation.
        /// </summary>
        string DictionaryName { get; set; }
        /// <summary>
        /// Gets format for element value.
        /// </summary>
        string DisplayFormat { get; set; }
        /// <summary>
        /// Gets hyperlink macro.
        /// </summary>
        string HyperlinkMacro { get; set; }
        /// <summary>
        /// Gets horizontal alignment.
        /// </summary>
        UIAlignment? HorizontalAlignment { get; set; }
        /// <summary>
        /// Gets method that provides value for element.
        /// </summary>
        ReportViewColumnValueDelegate ValueDelegate { get; set; }
        /// <summary>
        /// Gets method that provides style for element.
        /// </summary>
        ReportViewColumnStyleDelegate StyleDelegate { get; set; }
    }
    interface IReportViewDefinition
    {
        ReportViewType Type { get; }
        string Name { get; }
        IReportViewColumn Key { get; }
        IEnumerable<IReportViewColumn> Columns { get; }
    }
    /// <summary>
    /// Defines methods that allow you to set up a view.
    /// </summary>
    public interface IReportViewDefinitionBuilder : IReportBuilderBase<ReportViewDefinition>
    {
        /// <summary>
        /// Gets or sets the unique name of this view.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets display name.
        /// </summary>
        LocalizedString DisplayName { get; set; }
        /// <summary>
        /// Gets or sets category.
        /// </summary>
        LocalizedString Category { get; set; }
        /// <summary>
        /// Gets or sets description.
        /// </summary>
        LocalizedString Description { get; set; }
        /// <summary>
        /// Gets or sets the SQL statement that would be placed after SELECT keyword.
        /// </summary>
        string BaseQuery { get; set; }

        /// <summary>
        /// Gets the <see cref="IReportViewMetadataBuilder"/> that allows configuration of the view metdata or creating <see cref="ReportViewMetadata"/>.
        /// </summary>
        IReportViewMetadataBuilder Metadata { get; }
        /// <summary>
        /// Gets the <see cref="IReportViewBuildStructureDefinitionBuilder"/> that allows configuration of the view build structure or creating <see cref="ReportViewBuildStructureDefinition"/>.
        /// </summary>
        IReportViewBuildStructureDefinitionBuilder BuildStructure { get; }
        /// <summary>
        /// Gets delegates for data transformation.
        /// </summary>
        IReportViewLogic Logic { get; set; }
        /// <summary>
        /// Gets or sets the column to be used as a key to the view records and to relations.
        /// If this column is not defined the first column is used.
        /// </summary>
        ReportViewColumn Key { get; set; }
        /// <summary>
        /// Gets the columns list.
        /// </summary>
        IList<ReportViewColumn> Columns { get; }
        /// <summary>
        /// Gets the list of the view relations.
        /// </summary>
        IList<ReportViewForeignKey> ForeignKeys { get; }
        /// <summary>
        /// Gets fixed types of views related to the current one through <see cref="ReportViewParentRelationType.Variant"/>.
        /// </summary>
        IList<ReportViewVariant> Variants { get; }
        /// <summary>
        /// Gets list of layout templates for this view.
        /// </summary>
        IList<ReportViewLayoutTemplate> LayoutTemplates { get; }

        /// <summary>
        /// Adds column with the specified name, display name, description, expression, and expression type. Returns the added column.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnDisplayName">Column display name.</param>
        /// <param name="columnDescription">Column description.</param>
        /// <param name="expressionType">Type returned by the expression.</param>
        /// <param name="expression">SQL expression.</param>
        ReportViewColumn AddKey(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression);
        /// <summary>
        /// Adds realtion with view according to the specified keys (column names).
        /// </summary>
        /// <param name="foreignViewName"></param>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnDisplayName">Column display name.</param>
        /// <param name="columnDescription">Column description.</param>
        /// <param name="expressionType">Type returned by the expression.</param>
        /// <param name="expression">SQL expression.</param>
        ReportViewForeignKey AddForeignKey(string foreignViewName, string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression);
        /// <summary>
        /// Adds column with the specified name, display name, description, expression, and expression type in the view. Returns the added column.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnDisplayName">Column display name.</param>
        /// <param name="columnDescription">Column description.</param>
        /// <param name="expressionType">Type returned by the expression.</param>
        /// <param name="expression">SQL expression.</param>
        ReportViewColumn AddColumn(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression);
        /// <summary>
        /// Adds layout template. Returns this template.
        /// </summary>
        /// <param name="name">Template name.</param>
        /// <param name="displayName">Template display name.</param>
        /// <param name="description">Template description.</param>
        /// <param name="provider">Layout template provider.</param>
        ReportViewLayoutTemplate AddLayoutTemplate(string name, LocalizedString displayName, LocalizedString description, Func<ReportLayout> provider);
    }
}
