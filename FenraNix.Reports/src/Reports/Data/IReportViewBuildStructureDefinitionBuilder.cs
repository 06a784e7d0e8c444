using System;
using System.Collections.Generic;
using FenraNix.UI;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines methods that allow you to set up a view build structure.
    /// </summary>
    public interface IReportViewBuildStructureDefinitionBuilder : IReportBuilderBase<ReportViewBuildStructureDefinition>
    {
        /// <summary>
        /// Gets the build structure type.
        /// </summary>
        ReportViewBuildStructureType StructureType { get; }

        /// <summary>
        /// Adds source view.
        /// </summary>
        /// <param name="sourceViewName"></param>
        /// <param name="sourceViewAlias"></param>
        /// <param name="relationName"></param>
        void AddSource(string sourceViewName, string sourceViewAlias, string relationName);
        /// <summary>
        /// Adds child source view related through the parent foreign key.
        /// </summary>
        /// <param name="sourceViewName"></param>
        /// <param name="sourceViewAlias"></param>
        /// <param name="parentSourceViewAlias"></param>
        /// <param name="parentSourceViewForeignKeyName"></param>
        void AddChildSource(string sourceViewName, string sourceViewAlias, string parentSourceViewAlias, string parentSourceViewForeignKeyName);
        /// <summary>
        /// Adds child source view related through the parent variant.
        /// </summary>
        /// <param name="sourceViewName"></param>
        /// <param name="sourceViewAlias"></param>
        /// <param name="parentSourceViewAlias"></param>
        /// <param name="variantName"></param>
        void AddChildVariantSource(string sourceViewName, string sourceViewAlias, string parentSourceViewAlias, string variantName);
        /// <summary>
        /// Adds extension view.
        /// </summary>
        /// <param name="extensionViewName"></param>
        /// <param name="extensionViewAlias"></param>
        /// <param name="variantName"></param>
        /// <param name="rootSourceViewAlias"></param>
        void AddExtension(string extensionViewName, string extensionViewAlias, string variantName, string rootSourceViewAlias);
        /// <summary>
        /// Adds argument with a primitive value.
        /// </summary>
        /// <param name="argumentName"></param>
        /// <param name="argumentDisplayName"></param>
        /// <param name="argumentType"></param>
        /// <param name="defaultValue"></param>
        void AddNativeArgument(string argumentName, LocalizedString argumentDisplayName, Type argumentType, object defaultValue);
        /// <summary>
        /// Adds argument with a value from the dictionary.
        /// </summary>
        /// <param name="argumentName"></param>
        /// <param name="argumentDisplayName"></param>
        /// <param name="dictionaryName"></param>
        /// <param name="isCollectionArgument"></param>
        /// <param name="defaultValue"></param>
        void AddDictionaryArgument(string argumentName, LocalizedString argumentDisplayName, string dictionaryName, bool isCollectionArgument, object defaultValue);
        /// <summary>
        /// Adds argument with a record of the view.
        /// </summary>
        /// <param name="argumentName"></param>
        /// <param name="argumentDisplayName"></param>
        /// <param name="viewName"></param>
        /// <param name="isCollectionArgument"></param>
        /// <param name="defaultValue"></param>
        void AddRecordArgument(string argumentName, LocalizedString argumentDisplayName, string viewName, bool isCollectionArgument, object defaultValue);
        /// <summary>
        /// Gets the build prefixes.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetBuildPrefixes();
    }
}
