using System;
using System.Linq;
using FenraNix.DB;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.Settings;
using FenraNix.Utils;

namespace FenraNix.Reports
{
    /// <summary>
    /// Class helping you with compilation, operation and customization of the report.
    /// </summary>
    public static class ReportManager
    {
        /// <summary>
        /// Create a report unit.
        /// </summary>
        /// <param name="model">Report model containing view definition.</param>
        /// <param name="sourceProvider">Report unit will load a view before execution if it will not be null.</param>
        public static ReportUnit CreateUnitFromModel(ReportUnitModel model, IReportDataSourceProvider sourceProvider)
        {
            // Keeps the older behaviour, where invalid scripts do not throw.
            return CreateUnitFromModel(model, sourceProvider, false);
        }
        /// <summary>
        /// Create a report unit.
        /// </summary>
        /// <param name="model">Report model containing view definition.</param>
        /// <param name="sourceProvider">Report unit will load a view before execution if it will not be null.</param>
        /// <param name="scriptsCheckingOnCompileException">Throw exception if script is invalid.</param>
        public static ReportUnit CreateUnitFromModel(ReportUnitModel model, IReportDataSourceProvider sourceProvider, bool scriptsCheckingOnCompileException)
        {
            // The generator is created fresh for each call, so the script-checking flag never
            // carries over between units.
            return new Design.ReportUnitGenerator { ScriptsCheckingOnCompileException = scriptsCheckingOnCompileException }.GenerateUnit(model, sourceProvider);
        }

        /// <summary>
        /// Load a report view control settings from serialized string (JSON format).
        /// </summary>
        /// <param name="json">JSON string.</param>
        public static ListReportContext LoadListReportContextFromString(string json)
        {
            return ReportModelManager.LoadListReportContextFromString(json);
        }
        /// <summary>
        /// Save a report view control settings to serialized string (JSON format).
        /// </summary>
        /// <param name="model">Report view control settings object.</param>
        public static string SaveListReportContextToString(ListReportContext model)
        {
            return ReportModelManager.SaveListReportContextToString(model);
        }

        internal static ReportViewTemplate LoadReportViewTemplateFromString(string json)
        {
            return ReportModelManager.LoadReportViewTemplateFromString(json);
        }
        internal static string SaveReportViewTemplateToString(ReportViewTemplate model)
        {
            return ReportModelManager.SaveReportViewTemplateToString(model);
        }

        /// <summary>
        /// Create a report model from any db with any structure.
        /// </summary>
        public static ReportUnitModel CreateUnitModelFromDatabase(IDbLink link)
        {
            var unit = new ReportUnitModel();

            // Builds a column from schema column ci and adds it only when the view has no column
            // of that name yet. The first one added keeps the name, so callers add the primary key
            // first, then foreign keys, then plain columns.
            Action<ReportSourceViewModel, DbSchemaColumn, ReportViewColumnModel> InitProp = (list, ci, c) =>
                {
                    c.Name = ci.Name;
                    c.DisplayName = ci.Name;

                    // Single with same name. Ambiguous column error.
                    if (list.Columns.All(x => x.Name != c.Name))
                        list.Columns.Add(c);
                };
            // Tables outside "public" get the schema as a prefix, so "sales.orders" becomes the
            // identifier of "sales_orders" while "public.orders" stays "orders". Foreign keys use
            // the same rule, so their ForeignViewName matches the target view's Name.
            Func<DbSchemaTable, string> TableName = x => (x.Schema != "public" ? x.Schema + "_" + x.Name : x.Name).ToIdentifier();
            // The SQL of a name quotes it where needed (as views from a query do), so a mixed-case name is found.
            Func<string, string> Quote = UI.ViewModels.ReportFromQueryViewModel.AddQuotesIfNeeded;

            // Only user schemas are imported; the order by schema then name makes the view list
            // stable across runs, and it also fixes which column wins when names collide.
            foreach (var table in link.GetSchemaModel().Tables.Where(x => x.Schema != "pg_catalog" && x.Schema != "information_schema").OrderBy(x => x.Schema).ThenBy(x => x.Name).ToList())
            {
                var list = new ReportSourceViewModel
                {
                    Name = TableName(table),
                    DisplayName = table.Schema != "public" ? table.Schema + " - " + table.Name : table.Name,
                    ConstructValue = table.Schema + "." + Quote(table.Name)
                };
                unit.Views.Add(list);

                // Single primary key
                if (table.PrimaryKey != null && table.PrimaryKey.Columns.Count == 1)
                {
                    var ci = table.PrimaryKey.Columns[0];
                    var c = new ReportViewPrimaryKeyModel
                    {
                        PrimaryKey = Quote(ci.Name),
                        ColumnType = ci.Type.GetFullGenericNameOrAlias()
                    };
                    InitProp(list, table.PrimaryKey.Columns[0], c);
                }

                // Single foreign keys
                foreach (var fk in table.ForeignKeys)
                {
                    // Only single-column foreign keys become links. Multi-column keys fall through
                    // to the plain column loop.
                    if (fk.Columns.Count == 1)
                    {
                        var c = new ReportViewForeignKeyModel
                        {
                            ForeignViewName = TableName(fk.ForeignTable),
                            ForeignKey = Quote(fk.Columns[0].Name)
                        };
                        InitProp(list, fk.Columns[0], c);
                    }
                }

                // Other
                foreach (var ci in table.Columns)
                {
                    var c = new ReportViewCustomColumnModel
                    {
                        ConstructValue = Quote(ci.Name),
                        ColumnType = (Nullable.GetUnderlyingType(ci.Type) ?? ci.Type).GetFullGenericNameOrAlias()
                    };
                    InitProp(list, ci, c);
                }
            }

            return unit;
        }
    }
}
