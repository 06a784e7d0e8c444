/*
 * Turns a report unit model into a runnable ReportUnit: view row styles and custom column value,
 * order and style scripts are wrapped as C# class sources and registered on a
 * ReportUnitGeneratorContext, compiled, and then read back as logic objects while view, dictionary
 * and image providers are built. GenerateUnit fixes the order of calls: PrepareContext registers
 * every script, GenerateLogicAssembly compiles them, and only then do CreateList and
 * CreateListProperty ask the context for script objects. Each provider is merged with the matching
 * provider of the model's UnitBase when one exists. The static CreateUnitFrom methods skip the
 * model and hand straight over to ReportDesignHelper.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using FenraNix.Collections;
using FenraNix.Collections.ObjectModel;
using FenraNix.DataStructures;
using FenraNix.DB;
using FenraNix.Reports.Data;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using FenraNix.Sql;
using FenraNix.UI;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    /// <summary>
    /// Every protected member is virtual or reusable, so a subclass can change how one view, column
    /// or provider is built without re-implementing GenerateUnit's order of steps.
    /// </summary>
    public class ReportUnitGenerator
    {
        #region Static

        /// <summary>
        /// Static, so one resolver is shared by all generators; GenerateUnit copies whatever it
        /// holds at call time into each new context.
        /// </summary>
        public static Func<IEnumerable<Assembly>> DefaultReferencesResolver { get; set; }
        /// <summary>
        /// When set, a column marked UsingExternalLibraries gets a value method that just returns
        /// default of its column type, and no order or style method, so its script does not need
        /// those libraries to compile.
        /// </summary>
        public static bool IgnorePropertiesUsingExternalLibraries { get; set; }

        #endregion

        #region Public

        /// <summary>
        /// In both branches of GenerateLogicAssembly the scripts are compiled exactly once and a
        /// compile exception reaches the caller.
        /// </summary>
        public bool ScriptsCheckingOnCompileException { get; set; }

        /// <summary>
        /// The list provider is created after GenerateLogicAssembly, so every GetScriptObject
        /// lookup in CreateList and CreateListProperty runs after CompileScripts. The argument
        /// collection starts empty.
        /// </summary>
        public virtual ReportUnit GenerateUnit(ReportUnitModel unitModel, IReportDataSourceProvider sourceProvider)
        {
            var context = new ReportUnitGeneratorContext(unitModel) { DefaultReferencesResolver = DefaultReferencesResolver };
            PrepareContext(context);
            GenerateLogicAssembly(context);

            return new ReportUnit(unitModel.UnitBase, false, sourceProvider, new ReportArgumentValueCollection(), CreateListProvider(context), CreateDictionaryProvider(context), CreateImageProvider(context));
        }

        #endregion
        #region Protected

        /// <summary>
        /// Registers scripts only; nothing is compiled here, so an override that adds scripts must
        /// do so before GenerateLogicAssembly runs.
        /// </summary>
        protected virtual void PrepareContext(ReportUnitGeneratorContext context)
        {
            foreach (var view in context.UnitModel.Views)
                PrepareList(context, view);
        }
        protected virtual void PrepareList(ReportUnitGeneratorContext context, ReportViewModel list)
        {
            // Source and complex views both contribute a row-style script; any other kind of view
            // only has its columns examined.
            if (list is ReportSourceViewModel source)
            {
                // Returns null when the row style is empty, so views without a row style register
                // nothing.
                var scriptData = GetScriptData(list, source.RowStyle);
                if (scriptData != null)
                    context.RegisterScript(scriptData);
            }
            else if (list is ReportComplexViewModel complex)
            {
                var scriptData = GetScriptData(list, complex.RowStyle);
                if (scriptData != null)
                    context.RegisterScript(scriptData);
            }

            foreach (var property in list.Columns)
                PrepareProperty(context, property);
        }
        /// <summary>
        /// Only custom columns can carry scripts; keys and other columns are ignored.
        /// </summary>
        protected virtual void PrepareProperty(ReportUnitGeneratorContext context, ReportViewColumnModel property)
        {
            if (property is ReportViewCustomColumnModel custom)
            {
                // Null when the column has no owning view or produces no value, order or style
                // method.
                var scriptData = GetScriptData(custom);
                if (scriptData != null)
                    context.RegisterScript(scriptData);
            }
        }

        protected virtual IReportViewDefinitionProvider CreateListProvider(ReportUnitGeneratorContext context)
        {
            var provider = new ReportViewDefinitionProvider();
            foreach (var view in context.UnitModel.Views)
                provider.RegisterList(CreateList(context, view));

            // With a UnitBase, the views built here are combined with the base unit's view
            // definitions; without one the local provider is returned on its own.
            return context.UnitModel.UnitBase != null ? new MergeReportViewDefinitionProvider(provider, context.UnitModel.UnitBase.ViewDefinitionProvider) : (IReportViewDefinitionProvider)provider;
        }
        protected virtual IReportDictionaryProvider CreateDictionaryProvider(ReportUnitGeneratorContext context)
        {
            var provider = new ReportDictionaryProvider();
            foreach (var dictionary in context.UnitModel.Dictionaries)
            {
                // Only static dictionaries are turned into ReportDictionary objects here; other
                // dictionary models add nothing to this provider.
                if (dictionary is StaticDictionaryModel staticDictionary)
                {
                    var builder = ReportDictionary.CreateBuilder();
                    builder.Name = dictionary.Name;
                    builder.DisplayName = dictionary.DisplayName;
                    builder.Description = dictionary.Description;
                    foreach (var item in staticDictionary.Items)
                        builder.AddEntry(item.Key, item.IconName, item.DisplayName);

                    provider.RegisterDictionary(builder.Create(true));
                }
            }

            return context.UnitModel.UnitBase != null ? new MergeReportDictionaryProvider(provider, context.UnitModel.UnitBase.DictionaryProvider) : (IReportDictionaryProvider)provider;
        }
        protected virtual IImageProvider CreateImageProvider(ReportUnitGeneratorContext context)
        {
            // Icons are registered under their model names, so the report refers to an icon by
            // that name.
            var provider = new DictionaryImageProvider();
            foreach (var icon in context.UnitModel.Icons)
                provider.Register(icon.Name, icon.Bitmap);

            return context.UnitModel.UnitBase != null ? new MergeReportImageProvider(provider, context.UnitModel.UnitBase.ImageProvider) : (IImageProvider)provider;
        }

        protected virtual ReportViewDefinition CreateList(ReportUnitGeneratorContext context, ReportViewModel list)
        {
            var builder = ReportViewDefinition.CreateBuilder();
            builder.Name = list.Name;
            builder.DisplayName = list.DisplayName;
            builder.Description = list.Description;
            builder.Category = list.CategoryName;

            // A key is set only when the model's key is a primary key model and
            // CreateListPrimaryKey returns a column.
            if (list.Key is ReportViewPrimaryKeyModel primaryKey)
            {
                var col = CreateListPrimaryKey(context, primaryKey);
                if (col != null)
                    builder.Key = col;
            }
            // Foreign keys and custom columns both come from the Columns collection, filtered by
            // model type, so their order in the definition follows their order in the model.
            foreach (var property in list.Columns.OfType<ReportViewForeignKeyModel>())
                builder.ForeignKeys.Add(CreateListForeignKey(context, property));
            foreach (var property in list.Columns.OfType<ReportViewCustomColumnModel>())
                builder.Columns.Add(CreateListProperty(context, property));

            if (list is ReportExtensionViewModel extension)
            {
                var complex = list as ReportComplexViewModel;
                // When the view is not complex, complex is null and complex?.Arguments.Count > 0
                // compares a null int? with 0, which is false, so only the relation counts decide.
                if (extension.ViewSourceRelations.Count > 0 || extension.ViewComplexRelations.Count > 0 || complex?.Arguments.Count > 0)
                {
                    if (extension.ViewSourceRelations.Count > 0)
                    {
                        // Relations are grouped into trees by Alias and ParentViewAlias and
                        // flattened through GetPreOrder, so each relation is added in the order
                        // that walk yields rather than in list order.
                        foreach (var relation in extension.ViewSourceRelations
                            .FromList(x => x.Alias, x => x.ParentViewAlias).SelectMany(x => x.GetPreOrder()).Select(x => x.Value))
                        {
                            // Three cases: a relation with no parent alias is a root source; one
                            // whose parent is joined through a named foreign key is a child
                            // source; a child without that key name is added as a variant source
                            // under its RelationName.
                            if (string.IsNullOrEmpty(relation.ParentViewAlias))
                                builder.BuildStructure.AddSource(relation.ViewName, relation.Alias, relation.RelationName);
                            else if (!string.IsNullOrEmpty(relation.ParentListForeignKeyName))
                                builder.BuildStructure.AddChildSource(relation.ViewName, relation.Alias, relation.ParentViewAlias, relation.ParentListForeignKeyName);
                            else
                                builder.BuildStructure.AddChildVariantSource(relation.ViewName, relation.Alias, relation.ParentViewAlias, relation.RelationName);
                        }
                    }
                    // Complex relations are added after all source relations and name the root
                    // source alias they extend.
                    foreach (var relation in extension.ViewComplexRelations)
                        builder.BuildStructure.AddExtension(relation.ViewName, relation.Alias, relation.RelationName, relation.RootSourceViewAlias);

                    if (complex?.Arguments.Count > 0)
                    {
                        foreach (var argument in complex.Arguments)
                        {
                            switch (argument.ValueSource)
                            {
                                case ReportViewArgumentSource.Native:
                                    // Only native arguments resolve their type name to a Type
                                    // through the unit model and convert the stored default to it.
                                    // A null default stays null, and null is passed as the
                                    // fallback to TryChangeTypeDefault.
                                    var type = list.GetUnitModel().GetType(argument.ValueTypeName);
                                    var value = argument.DefaultValue == null ? null : DataHelper.TryChangeTypeDefault(argument.DefaultValue, type, null);
                                    builder.BuildStructure.AddNativeArgument(argument.Name, argument.DisplayName, type, value);
                                    break;
                                case ReportViewArgumentSource.Dictionary:
                                    // Dictionary and record arguments keep the type name and the
                                    // default as stored, along with whether the argument takes a
                                    // collection.
                                    builder.BuildStructure.AddDictionaryArgument(argument.Name, argument.DisplayName, argument.ValueTypeName, argument.IsCollection, argument.DefaultValue);
                                    break;
                                case ReportViewArgumentSource.Record:
                                    builder.BuildStructure.AddRecordArgument(argument.Name, argument.DisplayName, argument.ValueTypeName, argument.IsCollection, argument.DefaultValue);
                                    break;
                                default:
                                    // Any ValueSource other than the three handled ones stops the
                                    // build with an exception.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }

            if (list is ReportSourceViewModel || list is ReportComplexViewModel)
            {
                // The logic is attached only when the compiled script object implements
                // IReportViewLogic; otherwise the view is built without logic.
                if (context.GetScriptObject(list) is IReportViewLogic scriptObject)
                    builder.Logic = scriptObject;

                // A source view takes its base query from ConstructValue and a complex view from
                // QueryBase.
                builder.BaseQuery = (list as ReportSourceViewModel)?.ConstructValue ?? (list as ReportComplexViewModel)?.QueryBase;
            }

            var metadataBuilder = builder.Metadata;
            // Source views carry search, display, template and extension settings; complex views
            // set only the hyperlink macros and template.
            if (list is ReportSourceViewModel source)
            {
                metadataBuilder.CustomSearchListName = source.CustomSearchView;
                metadataBuilder.DefaultDisplayPropertyName = source.DefaultDisplayColumn;
                metadataBuilder.DefaultSearchPropertyName = source.DefaultSearchColumn;
                metadataBuilder.HyperlinkMacro = source.HyperlinkMacro;
                metadataBuilder.AddHyperlinkMacro = source.AddLinkMacro;
                metadataBuilder.DeleteHyperlinkMacro = source.DeleteLinkMacro;
                metadataBuilder.ReportTemplate = source.Template;
                metadataBuilder.TreatAsExtension = source.TreatAsExtension;
            }
            else if (list is ReportComplexViewModel complex)
            {
                metadataBuilder.HyperlinkMacro = complex.HyperlinkMacro;
                metadataBuilder.AddHyperlinkMacro = complex.AddLinkMacro;
                metadataBuilder.DeleteHyperlinkMacro = complex.DeleteLinkMacro;
                metadataBuilder.ReportTemplate = complex.Template;
            }

            return builder.Create(true);
        }
        protected virtual ReportViewColumn CreateListPrimaryKey(ReportUnitGeneratorContext context, ReportViewPrimaryKeyModel property)
        {
            var builder = ReportViewColumn.CreateBuilder(property.Name, property.DisplayName, property.Type, property.PrimaryKey);
            builder.Description = property.Description;
            // A primary key column is always marked as required for the root view, whatever the
            // model says.
            builder.Metadata.IsRequiredForRootView = true;
            return builder.Create(true);
        }
        protected virtual ReportViewForeignKey CreateListForeignKey(ReportUnitGeneratorContext context, ReportViewForeignKeyModel property)
        {
            var builder = ReportViewColumn.CreateBuilder(property.Name, property.DisplayName, property.Type, property.ForeignKey);
            builder.Description = property.Description;
            builder.Metadata.IsForeignKey = true;
            builder.Metadata.IsRequiredForRootView = property.IsRequiredForRootView;
            // Reads the first element made by CreateBuilder from the foreign key; the column is
            // hidden from browsing when that element is an expression.
            builder.Metadata.IsBrowsable = !builder.Elements[0].Primitive.IsExpression;

            return new ReportViewForeignKey(builder.Create(true), property.ForeignViewName);
        }
        protected virtual ReportViewColumn CreateListProperty(ReportUnitGeneratorContext context, ReportViewCustomColumnModel column)
        {
            var type = column.Type;

            var propertyBuilder = ReportViewColumn.CreateBuilder();
            propertyBuilder.Type = type;
            propertyBuilder.Name = column.Name;
            propertyBuilder.DisplayName = column.DisplayName;
            propertyBuilder.Description = column.Description;

            // For a query column the column's own expression becomes element 0, ahead of all
            // primitives. This is why the generated scripts add 1 to each primitive's index for
            // query columns.
            if (column.ValueType == ReportViewCustomColumnValueType.Query)
                propertyBuilder.AddElement(column.Name, column.DisplayName, ReportViewColumnValueSourceType.Expression, type, column.ConstructValue, ReportViewColumnPrimitiveDestination.All);
            else if (((ListCollection<ReportViewPrimitiveModel>)column.Primitives).Count == 0)
                propertyBuilder.AddElement(column.Name, column.DisplayName, ReportViewColumnValueSourceType.Expression, type, "null", ReportViewColumnPrimitiveDestination.All);

            // Primitives follow in model order, so a primitive's element index is its list
            // position, plus one for query columns.
            foreach (var primitive in column.Primitives)
                propertyBuilder.AddElement(primitive.Name, primitive.DisplayName, primitive.SourceType, primitive.GePrimitiveType(), primitive.ConstructValue, primitive.Destination);

            var metadataBuilder = propertyBuilder.Metadata;
            metadataBuilder.IsBrowsable = !column.IsInternal;
            metadataBuilder.IsIconOnly = column.IsIconOnly;
            // A column is treated as a button exactly when it has a non-empty hyperlink macro.
            metadataBuilder.IsButton = !string.IsNullOrEmpty(column.HyperlinkMacro);
            metadataBuilder.IsRequiredForRootView = column.IsRequiredForRootView;
            metadataBuilder.DictionaryName = column.DictionaryName;
            metadataBuilder.DisplayFormat = column.DisplayFormat;
            metadataBuilder.HyperlinkMacro = column.HyperlinkMacro;

            // As with views, logic is attached only when the script object implements the column
            // logic interface.
            if (context.GetScriptObject(column) is IReportViewColumnLogic scriptObject)
                propertyBuilder.Logic = scriptObject;

            return propertyBuilder.Create(true);
        }

        #endregion
        #region Protected Generate

        protected virtual void GenerateLogicAssembly(ReportUnitGeneratorContext context)
        {
            // When the flag is off, compilation runs directly and any exception propagates.
            if (!ScriptsCheckingOnCompileException)
            {
                context.CompileScripts();
                return;
            }

            try
            {
                context.CompileScripts();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no value script; GetScriptData then leaves
        /// GetValue out of the class.
        /// </summary>
        protected string GetValueMethod(ReportViewCustomColumnModel column)
        {
            if (string.IsNullOrWhiteSpace(column.ScriptValue))
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            // Format argument {1} is the context type and {0} the column type, and the doubled
            // brace prints a single opening brace.
            builder.AppendFormatLine("public override object GetValue({1} context, {0} column) {{", typeof(ReportViewColumn).FullName, typeof(ReportViewColumnValueContext).FullName);

            if (column.UsingExternalLibraries && IgnorePropertiesUsingExternalLibraries)
            {
                // Only a return of default of the column type is emitted; ColumnType is inserted
                // as text, so it must be a valid C# type name.
                builder.AppendTabLine(1, "return default(" + column.ColumnType + ");");
            }
            else
            {
                for (var i = 0; i < ((ListCollection<ReportViewPrimitiveModel>)column.Primitives).Count; i++)
                {
                    // For example, a query column with primitives a and b reads a with
                    // context.GetValue at index 1 and b at index 2; without the query element they
                    // would be 0 and 1.
                    var indentation = column.ValueType == ReportViewCustomColumnValueType.Query ? 1 : 0;
                    var index = i + indentation;
                    var primitive = ((ListCollection<ReportViewPrimitiveModel>)column.Primitives)[i];

                    // Only primitives whose Destination includes the Value flag get a local
                    // variable, but the index still counts every primitive, so it stays aligned
                    // with the element list.
                    if ((primitive.Destination & ReportViewColumnPrimitiveDestination.Value) == ReportViewColumnPrimitiveDestination.Value)
                        builder.AppendTabFormatLine(1, "var {0} = context.GetValue<{1}>({2});", primitive.Name, primitive.PrimitiveType, index);
                }
                builder.AppendLine();
                // The user's script is pasted after the declared variables and must return the
                // value itself.
                builder.AppendTabLine(1, column.ScriptValue);
            }
            builder.Append("}");

            return builder.ToString();
        }
        protected string GetOrderMethod(ReportViewCustomColumnModel column)
        {
            if (string.IsNullOrWhiteSpace(column.ScriptOrder))
                return string.Empty;

            // Unlike GetValueMethod, an ignored column gets no order method at all.
            if (column.UsingExternalLibraries && IgnorePropertiesUsingExternalLibraries)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormatLine("public override System.Collections.Generic.IEnumerable<OrderInfo> GetOrderParts({0} column, bool sortDescending) {{", typeof(ReportViewColumn).FullName);

            for (var i = 0; i < ((ListCollection<ReportViewPrimitiveModel>)column.Primitives).Count; i++)
            {
                var primitive = ((ListCollection<ReportViewPrimitiveModel>)column.Primitives)[i];
                // Primitives here are taken straight from column.Primitives by the same shifted
                // index, so they are not resolved through a value context.
                if ((primitive.Destination & ReportViewColumnPrimitiveDestination.Value) == ReportViewColumnPrimitiveDestination.Value)
                    builder.AppendTabFormatLine(1, "var {0} = column.Primitives[{1}];", primitive.Name, i + (column.ValueType == ReportViewCustomColumnValueType.Query ? 1 : 0));
            }

            builder.AppendLine();
            builder.AppendTabLine(1, column.ScriptOrder);
            builder.Append("}");

            return builder.ToString();
        }
        protected string GetStyleMethod(ReportViewCustomColumnModel column)
        {
            // Each style part may yield nothing and is dropped when empty. The alignment line uses
            // the enum name, so Center becomes "style.Alignment = UIAlignment.Center;".
            var all = new[]
            {
                column.StyleIcon.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleIcon.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleForeColor.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleForeColor.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleBackColor.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.BackColor),
                column.StyleBackColor.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.BackColor),
                column.Alignment == null ? null : string.Format("style.Alignment = {0}.{1:G};", "UIAlignment", column.Alignment.Value)
            }.Where(x => !string.IsNullOrEmpty(x)).ToList();
            var defaults = new[]
            {
                column.StyleIcon.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleForeColor.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleBackColor.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.BackColor)
            }.Where(x => !string.IsNullOrEmpty(x)).ToList();

            // With no macro, dictionary, alignment, default or script content, the method is left
            // out of the class entirely.
            if (all.Count == 0 && defaults.Count == 0 && string.IsNullOrWhiteSpace(column.ScriptStyle))
                return string.Empty;

            if (column.UsingExternalLibraries && IgnorePropertiesUsingExternalLibraries)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormatLine("public override void FillCellStyle({1} context, {0} column, object columnValue, ref GridCellStyle style) {{", typeof(ReportViewColumn).FullName, typeof(ReportViewColumnValueContext).FullName);
            // The generated code creates a style only when the caller passed null, so an existing
            // style is amended rather than replaced.
            builder.AppendFormatLine("    if (style == null)");
            builder.AppendFormatLine("        style = new GridCellStyle();");
            for (var i = 0; i < ((ListCollection<ReportViewPrimitiveModel>)column.Primitives).Count; i++)
            {
                var indentation = column.ValueType == ReportViewCustomColumnValueType.Query ? 1 : 0;
                var index = i + indentation;
                var primitive = ((ListCollection<ReportViewPrimitiveModel>)column.Primitives)[i];

                if ((primitive.Destination & ReportViewColumnPrimitiveDestination.Value) == ReportViewColumnPrimitiveDestination.Value)
                    builder.AppendTabFormatLine(1, "var {0} = context.GetValue<{1}>({2});", primitive.Name, primitive.PrimitiveType, index);
            }
            builder.AppendLine();
            // Each snippet is wrapped in its own block so locals declared in one snippet do not
            // clash with those of another. The order is macro and dictionary parts, then the user
            // script, then defaults.
            foreach (var code in all)
            {
                builder.AppendTabLine(1, "{");
                builder.AppendTabLine(2, code);
                builder.AppendTabLine(1, "}");
            }
            if (!string.IsNullOrEmpty(column.ScriptStyle))
            {
                builder.AppendTabLine(1, "{");
                builder.AppendTabLine(2, column.ScriptStyle);
                builder.AppendTabLine(1, "}");
            }
            foreach (var code in defaults)
            {
                builder.AppendTabLine(1, "{");
                builder.AppendTabLine(2, code);
                builder.AppendTabLine(1, "}");
            }
            builder.Append("}");

            return builder.ToString();
        }

        /// <summary>
        /// Returns the full class source for a column, or null when GetScriptData produces nothing.
        /// </summary>
        protected string GetLogicScript(ReportViewCustomColumnModel column)
        {
            var scriptData = GetScriptData(column);
            if (scriptData == null)
                return null;
            else
                return scriptData.GetFullSource();
        }
        protected string GetLogicScriptClassName(ReportViewCustomColumnModel column)
        {
            var list = column.GetListModel();
            if (list == null)
                return null;
            else
                return string.Format("PropertyLogic_{0}_{1}", list.Name, column.Name);
        }
        protected ScriptData GetScriptData(ReportViewCustomColumnModel column)
        {
            var className = GetLogicScriptClassName(column);
            if (className == null)
                return null;

            var methodValue = GetValueMethod(column);
            var methodOrder = GetOrderMethod(column);
            var methodStyle = GetStyleMethod(column);
            // A class is produced only if at least one of the three methods has content; otherwise
            // the column has no script.
            if (string.IsNullOrEmpty(methodValue) && string.IsNullOrEmpty(methodOrder) && string.IsNullOrEmpty(methodStyle))
                return null;

            // These namespaces are handed to ScriptData alongside the class source, so generated
            // code can use their types without qualification.
            var usingData = new[] { "System", "System.Collections.Generic", "System.Linq", "System.Text", "System.Drawing", "FenraNix.UI", "FenraNix.UI.Components.Styles", "FenraNix.Reports" };

            var scriptBuilder = new StringBuilder();
            // The class derives from ReportViewColumnLogic and overrides only the methods that
            // were generated.
            scriptBuilder.AppendFormatLine("public class {0} : {1} {{", className, typeof(ReportViewColumnLogic).FullName);
            if (!string.IsNullOrEmpty(methodValue))
                scriptBuilder.AppendTabLine(1, methodValue);
            if (!string.IsNullOrEmpty(methodOrder))
                scriptBuilder.AppendTabLine(1, methodOrder);
            if (!string.IsNullOrEmpty(methodStyle))
                scriptBuilder.AppendTabLine(1, methodStyle);

            scriptBuilder.Append("}");
            scriptBuilder.AppendLine();

            return new ScriptData(column, "ReportViewColumnLogic", className, usingData, scriptBuilder.ToString());
        }

        protected static string GetLogicScriptClassName(ReportViewModel list)
        {
            // For example, view "Orders" gives "List_Orders"; this result is never null.
            return $"List_{list.Name}";
        }

        protected static ScriptData GetScriptData(ReportViewModel list, string styleScript)
        {
            var className = GetLogicScriptClassName(list);
            if (className == null)
                return null;

            var methodStyle = GetStyleMethod(list, styleScript);
            // A view is scripted only when it has a row-style script.
            if (string.IsNullOrEmpty(methodStyle))
                return null;

            var allusingData = new[] { "System", "System.Collections.Generic", "System.Linq", "System.Text", "System.Drawing", "FenraNix.UI", "FenraNix.UI.Components.Styles", "FenraNix.Reports" };

            var scriptBuilder = new StringBuilder();
            scriptBuilder.AppendFormatLine("public class {0} : {1} {{", className, typeof(ReportViewLogic).FullName);
            if (!string.IsNullOrEmpty(methodStyle))
                scriptBuilder.AppendTabLine(1, methodStyle);

            scriptBuilder.Append("}");
            scriptBuilder.AppendLine();

            return new ScriptData(list, "ReportViewLogic", className, allusingData, scriptBuilder.ToString());
        }

        private static string GetStyleMethod(ReportViewModel list, string rowStyleScript)
        {
            if (string.IsNullOrEmpty(rowStyleScript))
                return null;

            var builder = new StringBuilder();
            // Builds a GetStyle override that starts from a new GridRowStyle, runs the row script
            // against it and returns it.
            builder.AppendFormatLine("public override IGridRowStyle GetStyle({0} data) {{", typeof(ReportViewValueContext).FullName);

            builder.AppendTabLine(1, "var style = new GridRowStyle();");
            foreach (var column in list.Columns)
            {
                // A variable is declared only for root-required columns whose name occurs anywhere
                // in the script text. This is a substring test, so column "Id" also matches a
                // script that mentions "OrderId".
                if (column.IsRequiredForRootView && rowStyleScript.Contains(column.Name))
                {
                    // For example, column "Status" of view "Orders" produces var Status =
                    // data.GetValue<System.String>("Orders/Status"), assuming the column's type is
                    // string.
                    var path = string.Format("{0}/{1}", list.Name, column.Name);
                    builder.AppendTabFormatLine(1, "var {0} = data.GetValue<{1}>(\"{2}\");", column.Name, column.Type.FullName, path);
                }
            }
            builder.AppendTabLine(1, rowStyleScript);
            builder.AppendTabLine(1, "return style;");

            builder.Append("}");

            return builder.ToString();
        }

        #endregion
        #region Static

        /// <summary>
        /// Builds a unit straight from an in-memory list, bypassing the model and the script
        /// compilation of GenerateUnit.
        /// </summary>
        public static ReportUnit CreateUnitFromDataSource(ReportUnit baseUnit, string viewName, IList dataSource, SqlQueryResolver queryResolver = null, IReportViewLogic viewLogic = null)
        {
            return ReportDesignHelper.CreateUnitFromDataSource(baseUnit, viewName, dataSource, queryResolver, viewLogic);
        }
        /// <summary>
        /// Likewise builds a unit from a query on top of a named view of the base unit, without
        /// going through a unit model.
        /// </summary>
        public static ReportUnit CreateUnitFromQuery(ReportUnit baseUnit, string baseViewName, string viewName, string query)
        {
            return ReportDesignHelper.CreateUnitFromQuery(baseUnit, baseViewName, viewName, query);
        }

        #endregion
    }
}
