/*
 * Integration tests of the reporting stack against a PostgreSQL database, using an fxrep schema
 * that the static constructor rebuilds once. A unit model is read from the database and cut down
 * to the fxrep views, then turned into a unit. The unit's data source provider runs list reports
 * as SQL with joins, parameters and paged cursors. Other tests round-trip list settings and unit
 * models through text, run script columns, and check the mobile layout designer, the structure
 * definition, importing a query's columns, and the CodeDOM helper that writes enum values and
 * objects as code.
 */
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.Reports.Data;
using FenraNix.Reports.Design;
using FenraNix.Reports.Expressions;
using FenraNix.Reports.Models;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI.ViewModels;
using Xunit;

namespace FenraNix.Reports.Tests
{
    /// <summary>
    /// Runs against the PostgreSQL named by the PG* variables (default 127.0.0.1:5432
    /// postgres/postgres apps_test) on tables it makes.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// One provider serves every test; each use takes a new link from it and disposes that link
        /// afterwards.
        /// </summary>
        private static readonly PgSqlLinkProvider Provider = new PgSqlLinkProvider();

        /// <summary>
        /// Runs once, before the class is first used. It drops and recreates the schema so every
        /// run starts from the same two customers and four items, one item having no customer.
        /// </summary>
        static ReportTests()
        {
            using (var link = Provider.CreateLink())
                link.ExecuteNonQuery(@"DROP SCHEMA IF EXISTS fxrep CASCADE; CREATE SCHEMA fxrep;
                    CREATE TABLE fxrep.customer (id int PRIMARY KEY, name text);
                    CREATE TABLE fxrep.item (id int PRIMARY KEY, customer_id int REFERENCES fxrep.customer, qty int);
                    INSERT INTO fxrep.customer VALUES (1, 'Ann'), (2, 'Bob');
                    INSERT INTO fxrep.item VALUES (1, 1, 5), (2, 2, 3), (3, 1, 7), (4, NULL, 1)");
        }

        // The unit of the test schema only; the designer names its views Schema_table.
        private static ReportUnitModel CreateModel()
        {
            ReportUnitModel model;
            using (var link = Provider.CreateLink())
                model = ReportManager.CreateUnitModelFromDatabase(link);
            // ToList takes a snapshot of the matches, so removing from Views does not disturb the
            // enumeration.
            foreach (var view in model.Views.Where(x => !x.Name.StartsWith("Fxrep_")).ToList())
                model.Views.Remove(view);
            return model;
        }

        [Fact]
        public void UnitModelFromDatabase_HasKeysAndForeignKeys()
        {
            var item = CreateModel().Views.Single(x => x.Name == "Fxrep_item");
            // The primary key is the first column and keeps the database name id, while plain
            // columns get capitalised names such as Qty.
            Assert.Equal("id", ((ReportViewPrimaryKeyModel)item.Columns[0]).PrimaryKey);
            // The foreign key refers to the referenced table's view by its model name.
            Assert.Equal("Fxrep_customer", item.Columns.OfType<ReportViewForeignKeyModel>().Single().ForeignViewName);
            Assert.Equal(typeof(int), item.Columns.OfType<ReportViewCustomColumnModel>().Single(x => x.Name == "Qty").Type);
        }

        [Fact]
        public void ListReport_JoinsFiltersOrdersAndPagesThroughCursor()
        {
            var model = CreateModel();
            ((ReportSourceViewModel)model.Views.Single(x => x.Name == "Fxrep_customer")).DefaultDisplayColumn = "Name";
            // The cursor manager counts open cursors, so paging can be observed.
            var cursors = new DbQueryCursorManager(Provider);
            var unit = ReportManager.CreateUnitFromModel(model, new DbReportDataSourceProvider(Provider, cursors));
            var context = ListReportContext.CreateDefault(unit, "Fxrep_item");
            // The default columns are cleared, so only Qty and the joined customer name are read.
            context.SectionData.Clear();
            context.SectionData.Add(new ListReportContextColumnSettings(context.Directory.GetColumn("Qty")));
            // Customer_id.Name reaches through the foreign key into the customer view, which makes
            // the query join that view.
            context.SectionData.Add(new ListReportContextColumnSettings(context.Directory.GetColumn("Customer_id.Name")));
            context.SectionOrderBy.Add(new ListReportContextColumnOrder(context.Directory.GetColumn("Qty")) { SortDescending = true });
            var customer = new FilterOperand(typeof(ReportViewColumnFilter), context.Directory.GetColumn("Customer_id").Filters.First());
            var customerName = new FilterOperand(typeof(ReportViewColumnFilter), context.Directory.GetColumn("Customer_id.Name").Filters.First());
            // The filter keeps items of the named customer or with no customer: items 3 (qty 7), 1
            // (qty 5) and 4 (qty 1).
            context.InternalFilter = Filter.Or(Filter.Binary(customerName, BinaryOperatorType.Equal, "Ann"), Filter.Unary(UnaryOperatorType.IsNull, customer));

            // Rows are fetched two at a time from an open cursor.
            ListReportDataSource.LoadCount = 2;
            var source = unit.SourceProvider.CreateDataSource(context.CreateContext());
            Assert.Equal(3, source.RowCount);
            // One cursor stays open after the first page because a third row is still unread.
            Assert.Equal(1, cursors.CursorCount);
            // The customer is joined, and the filter's value goes in as a parameter.
            var query = ((DbListReportDataSource)source).Query;
            Assert.Contains("LEFT JOIN", query.Text);
            // The customer name appears only as a parameter value, never in the SQL text.
            Assert.DoesNotContain("Ann", query.Text);
            Assert.Contains(query.Parameters, x => Equals(x.Value, "Ann"));
            // Sorted by Qty descending, the three rows are 7, 5 and 1. Reading row 2 fetches the
            // second page.
            Assert.Equal(new object[] { 7, 5, 1 }, Enumerable.Range(0, 3).Select(i => source[i, "Qty"]).ToArray());
            Assert.Equal("Ann", source[0, "Customer_id.Name"]);
            // Row 2 is item 4, whose missing customer yields null through the left join.
            Assert.Null(source[2, "Customer_id.Name"]);
            // GetKey returns the primary key, and row 0 is item 3.
            Assert.Equal(3, source.GetKey(0));
            // Pages of two rows: the cursor closes once the last page is read.
            Assert.Equal(0, cursors.CursorCount);

            // Looks up display values for the given customer keys. The result order is not relied
            // on, so it is sorted by key before comparing.
            var lookup = new ReportLookupManager(unit).Lookup(unit.ViewActivator.GetInstance("Fxrep_customer"), new object[] { 2, 1 });
            Assert.Equal(new[] { "Ann", "Bob" }, lookup.OrderBy(x => x.Key).Select(x => x.Display).ToArray());
        }

        [Fact]
        public void ListSettings_RoundTripThroughJson()
        {
            var unit = ReportManager.CreateUnitFromModel(CreateModel(), new DbReportDataSourceProvider(Provider));
            var context = ListReportContext.CreateDefault(unit, "Fxrep_item");
            context.SectionData.Add(new ListReportContextColumnSettings(context.Directory.GetColumn("Qty")) { CustomColumnDisplayName = "Quantity" });
            context.SectionOrderBy.Add(new ListReportContextColumnOrder(context.Directory.GetColumn("Qty")));

            // Saves the context as text and loads it back. The loaded context is bound to the item
            // view through Initialize before its settings are checked.
            var loaded = ReportManager.LoadListReportContextFromString(ReportManager.SaveListReportContextToString(context));
            loaded.Initialize(new ReportViewExplorer(unit, "Fxrep_item"));
            Assert.Equal("Fxrep_item", loaded.ViewName);
            Assert.Equal("Quantity", loaded.SectionData.Last().CustomColumnDisplayName);
            // Only the column is compared, not the case of its name, to show the order still
            // refers to qty.
            Assert.Equal("qty", loaded.SectionOrderBy.Single().ColumnLocation.Property.Name.ToLower());
        }

        [Fact]
        public void UnitModel_RoundTripsAndCompilesColumnScript()
        {
            var model = CreateModel();
            var item = model.Views.Single(x => x.Name == "Fxrep_item");
            // The column's value comes from this script, which reads the primitive declared below.
            var doubled = new ReportViewCustomColumnModel { Name = "Doubled", DisplayName = "Doubled", ValueType = ReportViewCustomColumnValueType.Script, ColumnType = "int", ScriptValue = "return Qty * 2;" };
            item.Columns.Add(doubled);
            doubled.Primitives.Add(new ReportViewPrimitiveModel { Name = "qty", PrimitiveType = "int", ConstructValue = "qty", Destination = ReportViewColumnPrimitiveDestination.All });

            // The whole model goes through its text form before the unit is built from it.
            model = ReportModelManager.LoadUnitModelFromString(ReportModelManager.SaveUnitModelToString(model));
            Assert.Equal("return Qty * 2;", model.Views.Single(x => x.Name == "Fxrep_item").Columns.OfType<ReportViewCustomColumnModel>().Single(x => x.Name == "Doubled").ScriptValue);

            var unit = ReportManager.CreateUnitFromModel(model, new DbReportDataSourceProvider(Provider));
            var context = ListReportContext.CreateDefault(unit, "Fxrep_item");
            context.SectionData.Add(new ListReportContextColumnSettings(context.Directory.GetColumn("Doubled")));
            // Ordering by Id makes row 0 item 1, whose qty of 5 doubles to 10.
            context.SectionOrderBy.Add(new ListReportContextColumnOrder(context.Directory.GetColumn("Id")));
            var source = unit.SourceProvider.CreateDataSource(context.CreateContext());
            Assert.Equal(10, source[0, "Doubled"]);
        }

        [Fact]
        public void MobileLayoutChildWithoutColumn_IsSavedAndReopened()
        {
            var unit = ReportManager.CreateUnitFromModel(CreateModel(), new DbReportDataSourceProvider(Provider));
            var designer = new ReportMobileLayoutDesignerViewModel(null, new ReportViewExplorer(unit, "Fxrep_item"));
            designer.Children.Add(new ReportMobileLayoutChildViewModel { RowSpan = 1, ColumnSpan = 1, DefaultText = "No column" });

            // As the layout's Edit command does: the layout saved on Ok is the one the designer opens next time.
            var layout = designer.CreateLayout();
            var child = new ReportMobileLayoutDesignerViewModel(layout, new ReportViewExplorer(unit, "Fxrep_item")).Children.Single();
            Assert.Null(child.Content);
            Assert.Equal("No column", child.DefaultText);
        }

        [Fact]
        public void ColumnReadingTheSameColumnTwice_IsNotRecursive()
        {
            var model = CreateModel();
            // Squared comes before the column it reads, so the check walks into Amount from it.
            var item = model.Views.Single(x => x.Name == "Fxrep_item");
            var squared = new ReportViewCustomColumnModel { Name = "Squared", DisplayName = "Squared", ValueType = ReportViewCustomColumnValueType.Script, ColumnType = "int", ScriptValue = "return First * Second;" };
            item.Columns.Add(squared);
            item.Columns.Add(new ReportViewCustomColumnModel { Name = "Amount", DisplayName = "Amount", ValueType = ReportViewCustomColumnValueType.Query, ColumnType = "int", ConstructValue = "qty" });
            // Both primitives read the same report column, Amount, and this is expected not to
            // count as recursion.
            squared.Primitives.Add(new ReportViewPrimitiveModel { Name = "First", PrimitiveType = "int", SourceType = ReportViewColumnValueSourceType.ReportView, ConstructValue = "Amount", Destination = ReportViewColumnPrimitiveDestination.All });
            squared.Primitives.Add(new ReportViewPrimitiveModel { Name = "Second", PrimitiveType = "int", SourceType = ReportViewColumnValueSourceType.ReportView, ConstructValue = "Amount", Destination = ReportViewColumnPrimitiveDestination.All });

            var unit = ReportManager.CreateUnitFromModel(model, new DbReportDataSourceProvider(Provider));
            var context = ListReportContext.CreateDefault(unit, "Fxrep_item");
            context.SectionData.Add(new ListReportContextColumnSettings(context.Directory.GetColumn("Squared")));
            context.SectionOrderBy.Add(new ListReportContextColumnOrder(context.Directory.GetColumn("Id")));
            var source = unit.SourceProvider.CreateDataSource(context.CreateContext());
            // Row 0 by Id is item 1 with qty 5, so Amount is 5 and Squared is 25.
            Assert.Equal(25, source[0, "Squared"]);
        }

        [Fact]
        public void BuildStructure_TakesTwoExtensionsWithoutVariantNames()
        {
            // The root relation over the item view, with alias i.
            var root = new ReportViewBuildStructureDefinition.SourceListRelation("Fxrep_item", "i");
            // Two complex relations to the same customer view differ only by alias and have no
            // variant names; both are kept.
            var definition = new ReportViewBuildStructureDefinition(new Tree<ReportViewBuildStructureDefinition.SourceListRelation>(root), new[]
            {
                new ReportViewBuildStructureDefinition.ComplexListRelation("Fxrep_customer", "c1", null, root),
                new ReportViewBuildStructureDefinition.ComplexListRelation("Fxrep_customer", "c2", null, root),
            }, null);
            Assert.Equal(2, definition.ComplexListRelations.Count);
        }

        [Fact]
        public void ReportFromQuery_MapsColumnsToTheExistingView()
        {
            var model = CreateModel();
            // The query keeps id, widens qty to bigint, adds a literal column "Note" and leaves
            // out customer_id. RemoveNotExistingColumns and ReplaceColumnTypes let the view follow
            // the query.
            var vm = new ReportFromQueryViewModel(Provider, model) { ReportName = "Fxrep_item", RemoveNotExistingColumns = true, ReplaceColumnTypes = true, Query = "SELECT id, qty::bigint AS qty, 'x' AS \"Note\" FROM fxrep.item" };
            // Validate compares the query's columns with the existing Fxrep_item view and gives
            // each column in Columns a status.
            vm.Validate(new FenraNix.UI.Components.DataStateBuilder());

            // A column may have no name; ?? gives it an empty key, because ToDictionary rejects
            // null keys.
            var columns = vm.Columns.ToDictionary(x => x.Name ?? "", x => x);
            Assert.Equal(ReportFromQueryColumnStatus.NoChanges, columns["Id"].Status);
            Assert.Equal(ReportFromQueryColumnStatus.ChangeType, columns["Qty"].Status);
            // bigint maps to the C# type name long.
            Assert.Equal("long", columns["Qty"].TypeName);
            Assert.Equal(ReportFromQueryColumnStatus.New, columns["Note"].Status);
            // The alias keeps its quotes, which in PostgreSQL preserve the capital letter.
            Assert.Equal("\"Note\"", columns["Note"].Alias);
            // customer_id is missing from the query, so it is marked for removal.
            Assert.Equal(ReportFromQueryColumnStatus.Remove, columns["Customer_id"].Status);
        }

        [Fact]
        public void AStaticDictionarysView_HasTheExportOfItsController_MadeWithTheDictionary()
        {
            var dictionary = new StaticDictionaryModel { Name = "Fxrep_dictionary" };
            // Resolving the dictionary model builds its window, whose menu elements carry
            // controller instances.
            var window = new FenraNix.UI.Design.Models.UIModelResolver(null).Resolve(dictionary);

            var export = window.Logic.MenuElements.Single(x => x.Name == "ExportDictionaryToFile");
            // The export element's controller holds the same dictionary instance that was
            // resolved.
            Assert.Same(dictionary, ((UI.Controllers.StaticDictionaryController)export.Controller.Instance).Model);
        }

        /// <summary>
        /// Sample type for the CodeDOM test: Count has a private setter, Name a public one.
        /// </summary>
        public class Counter
        {
            public int Count { get; private set; } = 3;
            public string Name { get; set; } = "c";
        }

        [Fact]
        public void FlagsValueWithUnnamedBits_IsWrittenWhole()
        {
            // Read (1) and the unnamed bit 32.
            var expression = Assert.IsType<System.CodeDom.CodeCastExpression>(CodeDomHelper.EnumValue((System.IO.FileShare)33));
            Assert.Equal(33L, ((System.CodeDom.CodePrimitiveExpression)expression.Expression).Value);
        }

        [Fact]
        public void ObjectWithPrivateSetter_IsRebuiltThroughItsPublicMembersOnly()
        {
            // CreateObject returns the statements that rebuild the object in Item1.
            var statements = CodeDomHelper.CreateObject(new Counter()).Item1;
            var assigned = statements.OfType<System.CodeDom.CodeAssignStatement>().Select(x => x.Left).OfType<System.CodeDom.CodePropertyReferenceExpression>().Select(x => x.PropertyName);
            // Only Name is assigned, because Count's setter is private.
            Assert.Equal(new[] { "Name" }, assigned);
        }
    }
}
