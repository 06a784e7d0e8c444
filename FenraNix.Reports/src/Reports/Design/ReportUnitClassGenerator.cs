/*
 * Turns a report unit model into C# source for a class whose public CreateBuilder method rebuilds
 * the unit through the report builder APIs. GenerateUnitClassCode sets up a CodeDOM namespace,
 * class and method, then fills the method with statements streamed from
 * GetCreateUnitBuilderMethodStatements. That method walks views, which walk columns, and
 * dictionaries in turn. While it runs, the statement producers also change the shared context:
 * they add a parameter to CreateBuilder and private helper methods to the class for style, value,
 * layout and template delegates. Because of this, all statements must be enumerated before the
 * compile unit is turned into text. Script text from the model is wrapped into method bodies by
 * the static string builders. Display names and descriptions go through the resource helpers,
 * which turn each value into a literal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using FenraNix.Reports.Data;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using System.CodeDom;
using FenraNix.DataStructures;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    /// <summary>
    /// Builds the generated source tree through CodeDomHelper and returns it as text through
    /// AssemblyGenerator; one instance holds only the four builder-variable descriptors and a flag.
    /// </summary>
    public class ReportUnitClassGenerator
    {
        #region Properties

        public bool GenerateResources { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Each descriptor names a local of the generated CreateBuilder method. All four are
        /// declared once at the top of that method and then reassigned for every view, column and
        /// dictionary, so the generated code reuses a single variable per builder kind.
        /// </summary>
        private readonly CodeVariable<IReportUnitBuilder> UnitBuilderVariable = new CodeVariable<IReportUnitBuilder>("unitBuilder");
        private readonly CodeVariable<IReportViewDefinitionBuilder> ViewBuilderVariable = new CodeVariable<IReportViewDefinitionBuilder>("viewBuilder");
        private readonly CodeVariable<IReportViewColumnBuilder> ColumnBuilderVariable = new CodeVariable<IReportViewColumnBuilder>("columnBuilder");
        private readonly CodeVariable<IReportDictionaryBuilder> DictionaryBuilderVariable = new CodeVariable<IReportDictionaryBuilder>("dictionaryBuilder");

        #endregion

        #region Generate

        /// <summary>
        /// Returns the source text of one class named className in classNamespace. Its only public
        /// member is CreateBuilder, which returns IReportUnitBuilder and takes the parameter that
        /// the model's base or source choice adds.
        /// </summary>
        public virtual string GenerateUnitClassCode(ReportUnitModel unitModel, string classNamespace, string className)
        {
            var moduleNamespace = new CodeNamespace(classNamespace);
            // The imports let script snippets pasted into generated methods use LINQ,
            // StringBuilder and the UI and report types without qualifying them.
            moduleNamespace.Imports.Add(new CodeNamespaceImport("System"));
            moduleNamespace.Imports.Add(new CodeNamespaceImport("System.Linq"));
            moduleNamespace.Imports.Add(new CodeNamespaceImport("System.Text"));
            moduleNamespace.Imports.Add(new CodeNamespaceImport("FenraNix.UI"));
            moduleNamespace.Imports.Add(new CodeNamespaceImport("FenraNix.Reports"));

            var type = new CodeTypeDeclaration(className)
            {
                IsClass = true
            };
            moduleNamespace.Types.Add(type);

            var method = CodeDomHelper.DeclareMethod("CreateBuilder", MemberAttributes.Public, typeof(IReportUnitBuilder));
            type.Members.Add(method);

            // The context gives the statement producers access to the namespace, the class and the
            // method, so they can add parameters and private members while they yield statements.
            var context = new ReportUnitClassGeneratorContext(moduleNamespace, type, method);
            // This loop fully drains the lazy enumerator before code generation starts. The
            // CreateBuilder parameter and all delegate helper methods are only added during
            // enumeration.
            foreach (var statement in this.GetCreateUnitBuilderMethodStatements(context, unitModel))
                method.Statements.Add(statement);

            var cu = new CodeCompileUnit();
            cu.Namespaces.Add(moduleNamespace);
            // The compile unit is printed only at this point, once the class and method have all
            // their members and statements.
            return new AssemblyGenerator().GenerateCode(cu);
        }

        #endregion
        #region Create Statements

        /// <summary>
        /// Yields the body of the generated CreateBuilder in a fixed order: local declarations,
        /// base or source wiring, one block per view, one block per dictionary, and a final return
        /// of unitBuilder.
        /// </summary>
        private IEnumerable<CodeStatement> GetCreateUnitBuilderMethodStatements(ReportUnitClassGeneratorContext context, ReportUnitModel model)
        {
            yield return CodeDomHelper.Comment("Variables");
            // Produces a declaration of unitBuilder initialised from ReportUnit.CreateBuilder().
            // The other three locals are declared without an initialiser because each view,
            // dictionary and column assigns them later.
            yield return CodeDomHelper.DeclareVariable<IReportUnitBuilder, IReportUnitBuilder>(this.UnitBuilderVariable, () => ReportUnit.CreateBuilder());
            yield return CodeDomHelper.DeclareVariable<IReportDictionaryBuilder>(this.DictionaryBuilderVariable);
            yield return CodeDomHelper.DeclareVariable<IReportViewDefinitionBuilder>(this.ViewBuilderVariable);
            yield return CodeDomHelper.DeclareVariable<IReportViewColumnBuilder>(this.ColumnBuilderVariable);

            yield return CodeDomHelper.Comment("Unit basics");
            // Exactly one parameter is added to CreateBuilder. A unit with a base gets
            // CreateBuilder(ReportUnit baseUnit) assigned to BaseUnit. Otherwise it gets
            // CreateBuilder(IReportDataSourceProvider sourceProvider) assigned to SourceProvider.
            if (model.Base != null)
            {
                context.CreateBuilderMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ReportUnit), "baseUnit"));
                yield return CodeDomHelper.Assign(
                    this.UnitBuilderVariable.Member(x => x.BaseUnit),
                    new CodeArgumentReferenceExpression("baseUnit"));
            }
            else
            {
                context.CreateBuilderMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(IReportDataSourceProvider), "sourceProvider"));
                yield return CodeDomHelper.Assign(
                    this.UnitBuilderVariable.Member(x => x.SourceProvider),
                    new CodeArgumentReferenceExpression("sourceProvider"));
            }

            // Each view is framed by three comment lines, the middle one reading "View: " plus its
            // name, so the generated method can be scanned by view.
            foreach (var viewModel in model.Views)
            {
                yield return CodeDomHelper.Comment();
                yield return CodeDomHelper.Comment("View: " + viewModel.Name);
                yield return CodeDomHelper.Comment();
                foreach (var statement in this.GetViewCreateStatements(context, viewModel))
                    yield return statement;
            }

            foreach (var dictionaryModel in model.Dictionaries)
            {
                yield return CodeDomHelper.Comment();
                yield return CodeDomHelper.Comment("Dictionary: " + dictionaryModel.Name);
                yield return CodeDomHelper.Comment();
                // Every dictionary is cast to StaticDictionaryModel. Any other dictionary model
                // type throws InvalidCastException, which stops generation of the whole class.
                foreach (var statement in this.GetDictionaryCreateStatements(context, (StaticDictionaryModel)dictionaryModel))
                    yield return statement;
            }

            // Generated code returns the builder itself rather than a built unit, so the caller of
            // CreateBuilder finishes construction.
            yield return new CodeMethodReturnStatement(UnitBuilderVariable.Target());
        }
        /// <summary>
        /// Yields the statements that build one view into viewBuilder and then add it to
        /// unitBuilder.Views. The order is: new builder, name and texts, base query and metadata,
        /// style and template delegates, layouts, structure and arguments, key and foreign-key and
        /// plain columns, custom columns, and finally Create(true).
        /// </summary>
        private IEnumerable<CodeStatement> GetViewCreateStatements(ReportUnitClassGeneratorContext context, ReportViewModel viewModel)
        {
            yield return CodeDomHelper.Assign<IReportViewDefinitionBuilder, IReportViewDefinitionBuilder>(ViewBuilderVariable, () => ReportViewDefinition.CreateBuilder());
            yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Name), CodeDomHelper.Primitive(viewModel.Name));
            // DisplayName is always assigned, even when empty. Category and Description below are
            // assigned only when the model has non-empty text.
            yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.DisplayName), GetViewResource(context, viewModel, "DisplayName", viewModel.DisplayName));

            if (!string.IsNullOrEmpty(viewModel.CategoryDisplayName))
                yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Category), GetViewResource(context, viewModel, "Category", viewModel.CategoryDisplayName));

            if (!string.IsNullOrEmpty(viewModel.Description))
                yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Description), GetViewResource(context, viewModel, "Description", viewModel.Description));

            if (viewModel is ReportSourceViewModel || viewModel is ReportComplexViewModel)
            {
                // Source views supply ConstructValue and complex views supply QueryBase as the
                // literal assigned to BaseQuery.
                var constructValue = viewModel is ReportSourceViewModel svs ? svs.ConstructValue : ((ReportComplexViewModel)viewModel).QueryBase;

                yield return CodeDomHelper.Assign(CodeDomHelper.Target(ViewBuilderVariable, x => x.BaseQuery), CodeDomHelper.Primitive(constructValue));
            }

            // Source views can set up to seven metadata fields, each emitted only when set: three
            // macros, default display and search columns, custom search view, and the extension
            // flag. Complex views below carry only the three macro fields.
            if (viewModel is ReportSourceViewModel)
            {
                var sourceModel = (ReportSourceViewModel)viewModel;
                if (!string.IsNullOrEmpty(sourceModel.HyperlinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.HyperlinkMacro), CodeDomHelper.Primitive(sourceModel.HyperlinkMacro));
                if (!string.IsNullOrEmpty(sourceModel.AddLinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.AddHyperlinkMacro), CodeDomHelper.Primitive(sourceModel.AddLinkMacro));
                if (!string.IsNullOrEmpty(sourceModel.DeleteLinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.DeleteHyperlinkMacro), CodeDomHelper.Primitive(sourceModel.DeleteLinkMacro));
                if (!string.IsNullOrEmpty(sourceModel.DefaultDisplayColumn))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.DefaultDisplayPropertyName), CodeDomHelper.Primitive(sourceModel.DefaultDisplayColumn));
                if (!string.IsNullOrEmpty(sourceModel.DefaultSearchColumn))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.DefaultSearchPropertyName), CodeDomHelper.Primitive(sourceModel.DefaultSearchColumn));
                if (!string.IsNullOrEmpty(sourceModel.CustomSearchView))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.CustomSearchListName), CodeDomHelper.Primitive(sourceModel.CustomSearchView));
                if (sourceModel.TreatAsExtension)
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.TreatAsExtension), CodeDomHelper.Primitive(true));
            }
            if (viewModel is ReportComplexViewModel)
            {
                var complexModel = (ReportComplexViewModel)viewModel;
                if (!string.IsNullOrEmpty(complexModel.HyperlinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.HyperlinkMacro), CodeDomHelper.Primitive(complexModel.HyperlinkMacro));
                if (!string.IsNullOrEmpty(complexModel.AddLinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.AddHyperlinkMacro), CodeDomHelper.Primitive(complexModel.AddLinkMacro));
                if (!string.IsNullOrEmpty(complexModel.DeleteLinkMacro))
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.DeleteHyperlinkMacro), CodeDomHelper.Primitive(complexModel.DeleteLinkMacro));
            }

            if (viewModel is ReportSourceViewModel || viewModel is ReportComplexViewModel)
            {
                // A null delegate means the row style script was blank, so no StyleDelegate
                // assignment is emitted. When it is not null, a private method named after the
                // view has already been added to the class.
                var rowStyleDelegate = this.GetViewStyleDelegate(context, viewModel);
                if (rowStyleDelegate != null)
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.StyleDelegate), rowStyleDelegate);

                var reportLayout = viewModel is ReportSourceViewModel ? ((ReportSourceViewModel)viewModel).Template : ((ReportComplexViewModel)viewModel).Template;
                // A non-null template becomes a private factory method whose reference is assigned
                // to ReportTemplateProvider.
                if (reportLayout != null)
                    yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Metadata.ReportTemplateProvider), this.GetReportTemplateFunction(context, viewModel, reportLayout));
            }

            if (viewModel is ReportSourceViewModel || viewModel is ReportComplexViewModel)
            {
                var layouts = viewModel is ReportSourceViewModel ? ((ReportSourceViewModel)viewModel).Layouts : ((ReportComplexViewModel)viewModel).Layouts;
                foreach (var layout in layouts)
                {
                    // The layout display name and description literals are built before the
                    // delegate, and all four values become the arguments of
                    // viewBuilder.AddLayoutTemplate.
                    var layoutDisplayNameProperty = this.GetLayoutResource(context, layout, "DisplayName", layout.DisplayName);
                    var layoutDescriptionNameProperty = this.GetLayoutResource(context, layout, "Description", layout.Description);
                    var layoutDelegate = this.GetReportLayoutDelegate(context, layout);

                    if (layoutDelegate != null)
                        yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => "AddLayoutTemplate", CodeDomHelper.Primitive(layout.Name), layoutDisplayNameProperty, layoutDescriptionNameProperty, layoutDelegate));
                }
            }

            if (viewModel is ReportExtensionViewModel)
            {
                var extensionView = (ReportExtensionViewModel)viewModel;
                var complexModel = viewModel as ReportComplexViewModel;

                // MAIN STRUCTURE
                if (extensionView.ViewSourceRelations.Count > 0 || extensionView.ViewComplexRelations.Count > 0 || complexModel?.Arguments.Count > 0)
                {
                    // SOURCE RELATIONS
                    if (extensionView.ViewSourceRelations.Count > 0)
                    {
                        // FromList links relations into trees by Alias and ParentViewAlias, and
                        // the pre-order walk visits each parent before its children. The generated
                        // AddSource and AddChild calls therefore never name a parent alias that
                        // has not been added yet.
                        foreach (var relation in TreeExtensions.FromList<ReportViewSourceRelationModel, string>(extensionView.ViewSourceRelations, x => x.Alias, x => x.ParentViewAlias).SelectMany(x => x.GetPreOrder()).Select(x => x.Value))
                        {
                            // A relation without a parent alias becomes a root AddSource. A child
                            // with a foreign-key name becomes AddChildSource, which joins on that
                            // key. Any other child becomes AddChildVariantSource, which uses the
                            // relation name instead.
                            if (string.IsNullOrEmpty(relation.ParentViewAlias))
                                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddSource", CodeDomHelper.Primitive(relation.ViewName), CodeDomHelper.Primitive(relation.Alias), CodeDomHelper.Primitive(relation.RelationName)));
                            else if (!string.IsNullOrEmpty(relation.ParentListForeignKeyName))
                                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddChildSource", CodeDomHelper.Primitive(relation.ViewName), CodeDomHelper.Primitive(relation.Alias), CodeDomHelper.Primitive(relation.ParentViewAlias), CodeDomHelper.Primitive(relation.ParentListForeignKeyName)));
                            else
                                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddChildVariantSource", CodeDomHelper.Primitive(relation.ViewName), CodeDomHelper.Primitive(relation.Alias), CodeDomHelper.Primitive(relation.ParentViewAlias), CodeDomHelper.Primitive(relation.RelationName)));
                        }
                    }

                    // COMPLEX RELATIONS
                    foreach (var relation in extensionView.ViewComplexRelations)
                        yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddExtension", CodeDomHelper.Primitive(relation.ViewName), CodeDomHelper.Primitive(relation.Alias), CodeDomHelper.Primitive(relation.RelationName), CodeDomHelper.Primitive(relation.RootSourceViewAlias)));

                    // ARGUMENTS
                    if (complexModel?.Arguments.Count > 0)
                    {
                        // Each argument's display name is keyed "ViewArgument_" + view + "_" +
                        // argument, for example ViewArgument_Orders_FromDate.
                        foreach (var argumnetModel in complexModel.Arguments)
                        {
                            var argumentDisplayNameProperty = this.GetResourceValue(context, "ViewArgument_" + viewModel.Name + "_" + argumnetModel.Name, argumnetModel.DisplayName);

                            switch (argumnetModel.ValueSource)
                            {
                                case ReportViewArgumentSource.Native:
                                    // Native arguments resolve the type name through the unit
                                    // model and convert the default value to that type. A null
                                    // default stays null, and the generated call passes typeof of
                                    // the resolved type.
                                    var type = viewModel.GetUnitModel().GetType(argumnetModel.ValueTypeName);
                                    var value = argumnetModel.DefaultValue == null ? null : DataHelper.TryChangeTypeDefault(argumnetModel.DefaultValue, type);
                                    yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddNativeArgument", CodeDomHelper.Primitive(argumnetModel.Name), argumentDisplayNameProperty, CodeDomHelper.TypeOf(type), CodeDomHelper.Primitive(value)));
                                    break;
                                case ReportViewArgumentSource.Dictionary:
                                    // Dictionary and record arguments pass the type name as a
                                    // string together with the collection flag and the default
                                    // value as written, without any conversion.
                                    yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddDictionaryArgument", CodeDomHelper.Primitive(argumnetModel.Name), argumentDisplayNameProperty, CodeDomHelper.Primitive(argumnetModel.ValueTypeName), CodeDomHelper.Primitive(argumnetModel.IsCollection), CodeDomHelper.Primitive(argumnetModel.DefaultValue)));
                                    break;
                                case ReportViewArgumentSource.Record:
                                    yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.BuildStructure, x => "AddRecordArgument", CodeDomHelper.Primitive(argumnetModel.Name), argumentDisplayNameProperty, CodeDomHelper.Primitive(argumnetModel.ValueTypeName), CodeDomHelper.Primitive(argumnetModel.IsCollection), CodeDomHelper.Primitive(argumnetModel.DefaultValue)));
                                    break;
                                default:
                                    // Any ValueSource outside the three handled cases throws
                                    // ArgumentOutOfRangeException, which aborts generation of the
                                    // class.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }

            // COLUMNS
            foreach (var columnModel in viewModel.Columns.Where(x => x.ModelType != ReportViewColumnModelType.Custom).OrderByDescending(x => x.ModelType == ReportViewColumnModelType.PrimaryKey).ThenBy(x => x.Name))
            {
                // Non-custom columns come in with the primary key first and then by name. For
                // example, Id as key plus Name and Code gives Id, Code, Name.
                foreach (var statement in this.GetColumnCreateStatements(context, columnModel))
                    yield return statement;
            }
            // Custom column statements are materialised once with ToList. Their count then decides
            // the order: single-statement columns first, then by name. Materialising once also
            // means each delegate helper method is added to the class exactly once.
            foreach (var columnGroup in viewModel.Columns.Where(x => x.ModelType == ReportViewColumnModelType.Custom).Select(x => Tuple.Create(x.Name, this.GetColumnCreateStatements(context, x).ToList())).OrderByDescending(x => x.Item2.Count == 1).ThenBy(x => x.Item1))
            {
                // A header comment is emitted only for custom columns that need more than one
                // statement, which are the ones built through columnBuilder.
                if (columnGroup.Item2.Count > 1)
                    yield return CodeDomHelper.Comment("Column: " + columnGroup.Item1);

                foreach (var statement in columnGroup.Item2)
                    yield return statement;
            }

            // Create(true) on viewBuilder yields the finished view definition, which goes straight
            // into unitBuilder.Views, so the next view can reassign viewBuilder.
            var complexUnitViewCreateExpression = CodeDomHelper.Invoke(ViewBuilderVariable, x => "Create", CodeDomHelper.Primitive(true));
            yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(UnitBuilderVariable, x => x.Views, x => "Add", complexUnitViewCreateExpression));
        }
        /// <summary>
        /// Yields statements that build one static dictionary into dictionaryBuilder. Each item
        /// becomes AddEntry(key, iconName, displayName), and the texts are keyed "Dictionary_" or
        /// "DictionaryEntry_" plus names, for example DictionaryEntry_Status_Open_DisplayName.
        /// </summary>
        private IEnumerable<CodeStatement> GetDictionaryCreateStatements(ReportUnitClassGeneratorContext context, StaticDictionaryModel dictionaryModel)
        {
            yield return CodeDomHelper.Assign<IReportDictionaryBuilder, IReportDictionaryBuilder>(DictionaryBuilderVariable, () => ReportDictionary.CreateBuilder());
            yield return CodeDomHelper.Assign(DictionaryBuilderVariable.Member(x => x.Name), CodeDomHelper.Primitive(dictionaryModel.Name));

            if (!String.IsNullOrEmpty(dictionaryModel.DisplayName))
                yield return CodeDomHelper.Assign(DictionaryBuilderVariable.Member(x => x.DisplayName), GetDictionaryResource(context, dictionaryModel, "DisplayName", dictionaryModel.DisplayName));
            if (!String.IsNullOrEmpty(dictionaryModel.Description))
                yield return CodeDomHelper.Assign(DictionaryBuilderVariable.Member(x => x.Description), GetDictionaryResource(context, dictionaryModel, "Description", dictionaryModel.Description));

            foreach (var item in dictionaryModel.Items)
                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(DictionaryBuilderVariable, x => "AddEntry", CodeDomHelper.Primitive(item.Key), CodeDomHelper.Primitive(item.IconName), GetDictionaryEntryResource(context, dictionaryModel, item, "DisplayName", item.DisplayName)));
        }
        /// <summary>
        /// Picks one of three forms for a column. Script-valued custom columns set the builder's
        /// properties one by one. Columns with no detail statements use a single viewBuilder Add
        /// call. All others use ReportViewColumn.CreateBuilder with arguments. The last two forms,
        /// apart from the single-call one, end by creating the column and attaching it as key,
        /// foreign key or plain column.
        /// </summary>
        private IEnumerable<CodeStatement> GetColumnCreateStatements(ReportUnitClassGeneratorContext context, ReportViewColumnModel columnModel)
        {
            var customColumnModel = columnModel as ReportViewCustomColumnModel;
            var isRaw = customColumnModel != null && customColumnModel.ValueType == ReportViewCustomColumnValueType.Script;
            var columnName = CodeDomHelper.Primitive(columnModel.Name);
            var columnType = CodeDomHelper.TypeOf(columnModel.Type);
            var displayName = this.GetColumnResource(context, columnModel, "DisplayName", columnModel.DisplayName);
            // When the description is empty, a null literal is passed so the Add and CreateBuilder
            // calls keep a fixed argument list.
            var description = !String.IsNullOrEmpty(columnModel.Description) ? this.GetColumnResource(context, columnModel, "Description", columnModel.Description) : CodeDomHelper.Primitive(null);
            // Details are listed up front because their count picks the short or the builder form.
            // Listing them also adds any value or style helper methods to the class.
            var details = this.GetColumnCreateDetailsStatements(context, columnModel).ToList();

            if (isRaw)
            {
                // Script columns omit the key argument: the builder is created empty and given
                // name, type, display name and, when present, description.
                yield return CodeDomHelper.Assign<IReportViewColumnBuilder, IReportViewColumnBuilder>(ColumnBuilderVariable, () => ReportViewColumn.CreateBuilder());
                yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Name), columnName);
                yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Type), columnType);
                yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.DisplayName), displayName);
                if (!String.IsNullOrEmpty(columnModel.Description))
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Description), description);
            }
            else
            {
                var strongColumnModel = columnModel as ReportViewPrimaryKeyModel;
                // The key literal comes from the first match in this order: PrimaryKey for key
                // columns, ForeignKey for foreign-key columns, ConstructValue for query custom
                // columns, otherwise the string "null". A column of any other type reaching this
                // point fails the cast to ReportViewCustomColumnModel.
                var key = CodeDomHelper.Primitive(strongColumnModel != null
                    ? strongColumnModel.PrimaryKey
                    : columnModel is ReportViewForeignKeyModel ? ((ReportViewForeignKeyModel)columnModel).ForeignKey
                    : ((ReportViewCustomColumnModel)columnModel).ValueType == ReportViewCustomColumnValueType.Query ? ((ReportViewCustomColumnModel)columnModel).ConstructValue : "null");

                // With no details, a single AddKey, AddForeignKey or AddColumn call carries all
                // values. AddForeignKey also gets the foreign view name as its first argument.
                if (details.Count == 0)
                {
                    if (columnModel is ReportViewPrimaryKeyModel)
                        yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => "AddKey", columnName, displayName, description, columnType, key));
                    else if (columnModel is ReportViewForeignKeyModel)
                        yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => "AddForeignKey", CodeDomHelper.Primitive(((ReportViewForeignKeyModel)columnModel).ForeignViewName), columnName, displayName, description, columnType, key));
                    else
                        yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => "AddColumn", columnName, displayName, description, columnType, key));

                    // Ends here so the builder-based tail below, Create and attach, is not emitted
                    // a second time for the short form.
                    yield break;
                }
                else
                {
                    // Details are assignments on columnBuilder.Metadata, so the builder must exist
                    // before they run.
                    yield return CodeDomHelper.Assign<IReportViewColumnBuilder>(ColumnBuilderVariable, CodeDomHelper.Invoke(typeof(ReportViewColumn), "CreateBuilder", columnName, displayName, description, columnType, key));
                }
            }

            foreach (var detail in details)
                yield return detail;

            // Create(true) on columnBuilder produces the column. A key column is assigned to
            // viewBuilder.Key, so a second key column would overwrite the first. A foreign key is
            // wrapped in a new ReportViewForeignKey with its view name.
            var staticColumnCreateExpression = CodeDomHelper.Invoke(ColumnBuilderVariable, x => "Create", CodeDomHelper.Primitive(true));
            if (columnModel is ReportViewPrimaryKeyModel)
                yield return CodeDomHelper.Assign(ViewBuilderVariable.Member(x => x.Key), staticColumnCreateExpression);
            else if (columnModel is ReportViewForeignKeyModel)
                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.ForeignKeys, x => "Add", CodeDomHelper.Create(typeof(ReportViewForeignKey), CodeDomHelper.Primitive(((ReportViewForeignKeyModel)columnModel).ForeignViewName), staticColumnCreateExpression)));
            else
                yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ViewBuilderVariable, x => x.Columns, x => "Add", staticColumnCreateExpression));
        }
        /// <summary>
        /// Yields metadata and element statements for custom columns only. Every other column type
        /// yields nothing and therefore always takes the short single-call form.
        /// </summary>
        private IEnumerable<CodeStatement> GetColumnCreateDetailsStatements(ReportUnitClassGeneratorContext context, ReportViewColumnModel columnModel)
        {
            if (columnModel is ReportViewCustomColumnModel)
            {
                var customModel = (ReportViewCustomColumnModel)columnModel;

                // IsBrowsable is emitted only as false and the other flags only as true, so each
                // flag at its default value produces no statement.
                if (customModel.IsInternal)
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.IsBrowsable), CodeDomHelper.Primitive(false));
                if (customModel.IsRequiredForRootView)
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.IsRequiredForRootView), CodeDomHelper.Primitive(true));
                if (customModel.IsIconOnly)
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.IsIconOnly), CodeDomHelper.Primitive(true));
                // A hyperlink macro sets the macro and also marks the column as a button.
                if (!string.IsNullOrEmpty(customModel.HyperlinkMacro))
                {
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.IsButton), CodeDomHelper.Primitive(true));
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.HyperlinkMacro), CodeDomHelper.Primitive(customModel.HyperlinkMacro));
                }
                if (!String.IsNullOrEmpty(customModel.DictionaryName))
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.DictionaryName), CodeDomHelper.Primitive(customModel.DictionaryName));
                if (!String.IsNullOrEmpty(customModel.DisplayFormat))
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.DisplayFormat), CodeDomHelper.Primitive(customModel.DisplayFormat));

                // Each primitive becomes AddElement(name, displayName, source type, CLR type,
                // construct value, destination), in model order. That order matches the index used
                // by GetValue in the generated scripts.
                foreach (var primitive in customModel.Primitives)
                {
                    yield return CodeDomHelper.Statement(CodeDomHelper.Invoke(ColumnBuilderVariable, x => "AddElement"
                        , CodeDomHelper.Primitive(primitive.Name)
                        , CodeDomHelper.Primitive(primitive.DisplayName)
                        , CodeDomHelper.EnumValue(primitive.SourceType)
                        , CodeDomHelper.TypeOf(primitive.GePrimitiveType())
                        , CodeDomHelper.Primitive(primitive.ConstructValue)
                        , CodeDomHelper.EnumValue(primitive.Destination)
                        ));
                }

                // A value delegate is emitted only for value-script columns and only when the
                // script text is not blank.
                if (customModel.IsValueScript)
                {
                    var valueDelegate = GetColumnValueDelegate(context, customModel);
                    if (valueDelegate != null)
                        yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.ValueDelegate), valueDelegate);
                }

                var styleDelegate = GetColumnStyleDelegate(context, customModel);
                if (styleDelegate != null)
                    yield return CodeDomHelper.Assign(ColumnBuilderVariable.Member(x => x.Metadata.StyleDelegate), styleDelegate);
            }
        }

        /// <summary>
        /// Wraps the view's row style script in a private method shaped like
        /// ReportViewStyleDelegate, named view + "_Style" (for example Orders_Style). It returns a
        /// this-method reference to it, or null when there is no script.
        /// </summary>
        private CodeExpression GetViewStyleDelegate(ReportUnitClassGeneratorContext context, ReportViewModel viewModel)
        {
            var script = GetViewStyleMethodCode(viewModel);
            if (String.IsNullOrEmpty(script))
                return null;

            var code = new CodeSnippetStatement(script);
            var member = CodeDomHelper.DeclareMethodFromDelegateType(viewModel.Name + "_Style", MemberAttributes.Private, typeof(ReportViewStyleDelegate), code);
            context.BuilderType.Members.Add(member);
            return new CodeMethodReferenceExpression(new CodeThisReferenceExpression(), member.Name);
        }
        /// <summary>
        /// Same pattern for a column value script. The method is named list + "_" + column +
        /// "_Value" and follows ReportViewColumnValueDelegate. An empty script returns null and no
        /// method is added.
        /// </summary>
        private CodeExpression GetColumnValueDelegate(ReportUnitClassGeneratorContext context, ReportViewCustomColumnModel columnModel)
        {
            var script = GetColumnValueMethodCode(columnModel);
            if (String.IsNullOrEmpty(script))
                return null;

            var code = new CodeSnippetStatement(script);
            var member = CodeDomHelper.DeclareMethodFromDelegateType(columnModel.GetListModel().Name + "_" + columnModel.Name + "_Value", MemberAttributes.Private, typeof(ReportViewColumnValueDelegate), code);
            context.BuilderType.Members.Add(member);
            return new CodeMethodReferenceExpression(new CodeThisReferenceExpression(), member.Name);
        }
        /// <summary>
        /// Same pattern for column styling. The method is named list + "_" + column + "_Style" and
        /// follows ReportViewColumnStyleDelegate.
        /// </summary>
        private CodeExpression GetColumnStyleDelegate(ReportUnitClassGeneratorContext context, ReportViewCustomColumnModel columnModel)
        {
            var script = GetColumnStyleMethodCode(columnModel);
            if (String.IsNullOrEmpty(script))
                return null;

            var code = new CodeSnippetStatement(script);
            var member = CodeDomHelper.DeclareMethodFromDelegateType(columnModel.GetListModel().Name + "_" + columnModel.Name + "_Style", MemberAttributes.Private, typeof(ReportViewColumnStyleDelegate), code);
            context.BuilderType.Members.Add(member);
            return new CodeMethodReferenceExpression(new CodeThisReferenceExpression(), member.Name);
        }
        private CodeExpression GetReportLayoutDelegate(ReportUnitClassGeneratorContext context, ReportViewLayoutModel layout)
        {
            // CreateObject returns a pair: statements that rebuild the layout object, and the
            // expression for it. The return appended here makes the helper method yield that
            // object.
            var data = CodeDomHelper.CreateObject(layout.Layout);
            var statements = new List<CodeStatement>(data.Item1);
            statements.Add(new CodeMethodReturnStatement(data.Item2));

            // Named view + "_" + layout + "_Layout", with the Func<ReportLayout> shape, so its
            // reference can be passed to AddLayoutTemplate.
            var member = CodeDomHelper.DeclareMethodFromDelegateType(layout.GetView().Name + "_" + layout.Name + "_Layout", MemberAttributes.Private, typeof(Func<ReportLayout>), statements);
            context.BuilderType.Members.Add(member);
            return new CodeMethodReferenceExpression(new CodeThisReferenceExpression(), member.Name);
        }
        private CodeExpression GetReportTemplateFunction(ReportUnitClassGeneratorContext context, ReportViewModel view, ReportViewTemplate layout)
        {
            // Rebuilds the template object the same way as layouts. The helper is named view +
            // "_OldTemplateCreator" and has the Func<ReportViewTemplate> shape.
            var data = CodeDomHelper.CreateObject(layout);
            var statements = new List<CodeStatement>(data.Item1);
            statements.Add(new CodeMethodReturnStatement(data.Item2));

            var member = CodeDomHelper.DeclareMethodFromDelegateType(view.Name + "_OldTemplateCreator", MemberAttributes.Private, typeof(Func<ReportViewTemplate>), statements);
            context.BuilderType.Members.Add(member);
            return new CodeMethodReferenceExpression(new CodeThisReferenceExpression(), member.Name);
        }

        #endregion
        #region Create Statements - Script Code

        /// <summary>
        /// Returns null for a blank row style. Otherwise it puts a typed local before the script
        /// for each column flagged IsRequiredForRootView whose name appears in it. For example,
        /// column Total of type System.Decimal in view Orders gives var Total =
        /// context.GetValue&lt;System.Decimal&gt;("Orders/Total");.
        /// </summary>
        private static string GetViewStyleMethodCode(ReportViewModel viewModel)
        {
            var rowStyle = (viewModel as ReportSourceViewModel)?.RowStyle ?? (viewModel as ReportComplexViewModel)?.RowStyle;
            if (string.IsNullOrWhiteSpace(rowStyle))
                return null;

            var builder = new StringBuilder();
            foreach (var columnModel in viewModel.Columns)
            {
                // Contains is a plain substring test, so a column named Total is also declared
                // when only TotalNet appears in the script.
                if (columnModel.IsRequiredForRootView && rowStyle.Contains(columnModel.Name))
                {
                    var key = String.Format("{0}/{1}", viewModel.Name, columnModel.Name);
                    builder.AppendTabFormatLine(1, "var {0} = context.GetValue<{1}>(\"{2}\");", columnModel.Name, columnModel.Type.FullName, key);
                }
            }

            // The declarations are placed before the script text exactly as stored, with no extra
            // indentation added to the script.
            return builder + rowStyle;
        }
        /// <summary>
        /// Returns an empty string for a blank script, which tells GetColumnValueDelegate to add no
        /// method. When external-library properties are ignored, the body is only a default return.
        /// </summary>
        private static string GetColumnValueMethodCode(ReportViewCustomColumnModel column)
        {
            if (string.IsNullOrWhiteSpace(column.ScriptValue))
                return string.Empty;

            var builder = new StringBuilder();
            if (column.UsingExternalLibraries && ReportUnitGenerator.IgnorePropertiesUsingExternalLibraries)
            {
                // Value-type columns return default of ColumnType and other columns return null,
                // so the stub still compiles for the declared return type.
                if (column.Type.IsValueType)
                    builder.AppendTabLine(1, "return default(" + column.ColumnType + ");");
                else
                    builder.AppendTabLine(1, "return null;");
            }
            else
            {
                for (var i = 0; i < column.Primitives.Count; i++)
                {
                    // Query columns shift primitive indices by one. For example, two primitives on
                    // a query column read positions 1 and 2, and on a script column positions 0
                    // and 1.
                    var pOffset = column.ValueType == ReportViewCustomColumnValueType.Query ? 1 : 0;
                    var pIndex = i + pOffset;

                    var primitive = column.Primitives[i];
                    // Only primitives that target Value and whose name appears in the script get a
                    // local, so unused values are not fetched.
                    if (primitive.Destination.HasFlag(ReportViewColumnPrimitiveDestination.Value) && column.ScriptValue.Contains(primitive.Name))
                        builder.AppendTabFormatLine(1, "var {0} = context.GetValue<{1}>({2});", primitive.Name, primitive.PrimitiveType, pIndex);
                }

                builder.AppendTabLine(1, column.ScriptValue);
            }

            return builder.ToString().TrimEnd();
        }
        /// <summary>
        /// Builds a style method body from generated snippets and the column's own style script.
        /// Empty string means no style method, either when nothing is configured or when
        /// external-library properties are ignored.
        /// </summary>
        private static string GetColumnStyleMethodCode(ReportViewCustomColumnModel column)
        {
            // Snippets run in a fixed order: icon macro, icon dictionary, fore colour pair, back
            // colour pair, then alignment. For example, an alignment named Center gives
            // style.Alignment = UIAlignment.Center;. Empty snippets are dropped.
            var content = new[]
            {
                column.StyleIcon.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleIcon.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleForeColor.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleForeColor.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleBackColor.GetMethodMacroContent(ReportViewCustomColumnModel.StyleType.BackColor),
                column.StyleBackColor.GetMethodDictionaryContent(ReportViewCustomColumnModel.StyleType.BackColor),
                column.Alignment == null ? null : String.Format("style.Alignment = {0}.{1:G};", "UIAlignment", column.Alignment)
            }.Where(x => !String.IsNullOrEmpty(x)).ToList();
            var contentDefaults = new[]
            {
                column.StyleIcon.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.Icon),
                column.StyleForeColor.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.ForeColor),
                column.StyleBackColor.GetMethodDefaultValueContent(ReportViewCustomColumnModel.StyleType.BackColor)
            }.Where(x => !String.IsNullOrEmpty(x)).ToList();

            // The empty-content check comes before the external-library check, but both lead to
            // the same empty result and no delegate.
            if (content.Count == 0 && contentDefaults.Count == 0 && String.IsNullOrWhiteSpace(column.ScriptStyle))
                return String.Empty;

            if (column.UsingExternalLibraries && ReportUnitGenerator.IgnorePropertiesUsingExternalLibraries)
                return String.Empty;

            var builder = new StringBuilder();

            // Unlike the value method, every primitive targeting Value gets a local here, whether
            // or not the style text names it. The indices use the same query offset.
            for (var i = 0; i < column.Primitives.Count; i++)
            {
                var pOffset = column.ValueType == ReportViewCustomColumnValueType.Query ? 1 : 0;
                var pIndex = i + pOffset;

                var primitive = column.Primitives[i];
                if (primitive.Destination.HasFlag(ReportViewColumnPrimitiveDestination.Value))
                    builder.AppendTabFormatLine(1, "var {0} = context.GetValue<{1}>({2});", primitive.Name, primitive.PrimitiveType, pIndex);
            }

            // Order matters when several parts set the same property. The generated snippets run
            // first, then ScriptStyle, then the default-value lines, so a later assignment
            // overrides an earlier one.
            foreach (var c in content)
                builder.AppendTabLine(2, c);
            if (!String.IsNullOrEmpty(column.ScriptStyle))
                builder.AppendTabLine(2, column.ScriptStyle);
            foreach (var c in contentDefaults)
                builder.AppendTabLine(2, c);

            return builder.ToString().TrimEnd();
        }

        #endregion
        #region Create Statements - Resources

        /// <summary>
        /// Builds key "Dictionary_" + dictionary + "_" + property, for example
        /// Dictionary_Status_DisplayName.
        /// </summary>
        private CodeExpression GetDictionaryResource(ReportUnitClassGeneratorContext context, StaticDictionaryModel dictionaryModel, string propertyName, object resourceValue)
        {
            return GetResourceValue(context, "Dictionary_" + dictionaryModel.Name + "_" + propertyName, resourceValue);
        }
        /// <summary>
        /// Builds key "DictionaryEntry_" + dictionary + "_" + entry key + "_" + property.
        /// </summary>
        private CodeExpression GetDictionaryEntryResource(ReportUnitClassGeneratorContext context, StaticDictionaryModel dictionaryModel, StaticDictionaryModel.Item entryModel, string propertyName, object resourceValue)
        {
            return GetResourceValue(context, "DictionaryEntry_" + dictionaryModel.Name + "_" + entryModel.Key + "_" + propertyName, resourceValue);
        }

        /// <summary>
        /// Builds key "View_" + view + "_" + property, for example View_Orders_Category.
        /// </summary>
        private CodeExpression GetViewResource(ReportUnitClassGeneratorContext context, ReportViewModel viewModel, string propertyName, object resourceValue)
        {
            return GetResourceValue(context, "View_" + viewModel.Name + "_" + propertyName, resourceValue);
        }
        /// <summary>
        /// The column key uses the owning list's name: "Column_" + list + "_" + column + "_" +
        /// property.
        /// </summary>
        private CodeExpression GetColumnResource(ReportUnitClassGeneratorContext context, ReportViewColumnModel columnModel, string propertyName, object resourceValue)
        {
            return GetResourceValue(context, "Column_" + columnModel.GetListModel().Name + "_" + columnModel.Name + "_" + propertyName, resourceValue);
        }
        /// <summary>
        /// Builds key "Layout_" + view + "_" + layout + "_" + property.
        /// </summary>
        private CodeExpression GetLayoutResource(ReportUnitClassGeneratorContext context, ReportViewLayoutModel layoutModel, string propertyName, object resourceValue)
        {
            return GetResourceValue(context, "Layout_" + layoutModel.GetView().Name + "_" + layoutModel.Name + "_" + propertyName, resourceValue);
        }

        /// <summary>
        /// Returns the value as a literal expression. The generated code therefore holds the text
        /// inline, and a null value becomes a null literal.
        /// </summary>
        private CodeExpression GetResourceValue(ReportUnitClassGeneratorContext context, string resourceName, object resourceValue)
        {
            return CodeDomHelper.Primitive(resourceValue);
        }

        #endregion
    }
}
