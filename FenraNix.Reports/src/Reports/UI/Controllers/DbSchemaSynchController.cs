/*
 * Applies a schema synchronization dialog's choices to report source views. Each included table
 * either updates its existing view or adds a new view to the unit model, and then gets its names
 * and full table name copied over. A table with a single-column primary key gets an ID column when
 * the view has no key yet. Each included column becomes a foreign-key or a custom column, and an
 * existing column of the other kind is replaced.
 */
using System;
using FenraNix.DB;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.Controllers
{
    class DbSchemaSynchController
    {
        [UICommand(UICommandBehavior.Success, UIKey.None)]
        public void Ok(DbSchemaSynchViewModel model)
        {
            foreach (var t in model.Tables)
            {
                if (!t.Include)
                    continue;

                ReportSourceViewModel viewModel;
                if (t.UpdateExistingElement)
                    viewModel = t.ExistingList;
                else
                {
                    viewModel = new ReportSourceViewModel();
                    model.UnitModel.Views.Add(viewModel);
                }

                viewModel.DisplayName = t.DisplayName;
                viewModel.Name = t.Name;
                viewModel.ConstructValue = t.TableFullName;

                // The ID column is added only when the view has no key and the table's primary key
                // has exactly one column, so tables with composite keys get no key column.
                if (viewModel.Key == null && t.Table.PrimaryKey != null && t.Table.PrimaryKey.Columns.Count == 1)
                {
                    var column = t.Table.PrimaryKey.Columns[0];

                    var pk = new ReportViewPrimaryKeyModel()
                    {
                        DisplayName = "ID",
                        Name = "ID",
                        PrimaryKey = t.PrimaryKeyExpression,
                        ColumnType = MemberUtils.GetFullGenericNameOrAlias(column.Type)
                    };
                    viewModel.Columns.Add(pk);
                }

                foreach (var c in t.Columns)
                {
                    if (!c.Include)
                        continue;

                    var prop = c.ExistingProperty;

                    if (c.IsForeignKey)
                    {
                        ReportViewForeignKeyModel fk = null;
                        if (c.UpdateExistingElement)
                            fk = prop as ReportViewForeignKeyModel;
                        // When updating is off, or the existing column isn't a foreign-key column,
                        // that column is removed and a new foreign-key column is added in its
                        // place.
                        if (fk == null)
                        {
                            if (prop != null)
                                viewModel.Columns.Remove(prop);

                            prop = fk = new ReportViewForeignKeyModel();
                            viewModel.Columns.Add(fk);
                        }

                        fk.ForeignKey = c.Expression;
                        fk.ForeignViewName = c.ForeignList;
                    }
                    else
                    {
                        ReportViewCustomColumnModel cp = null;
                        if (c.UpdateExistingElement)
                            cp = prop as ReportViewCustomColumnModel;
                        // Same replacement rule as the foreign-key branch, here for custom
                        // columns, so a column whose kind changed is rebuilt instead of cast.
                        if (cp == null)
                        {
                            if (prop != null)
                                viewModel.Columns.Remove(prop);

                            prop = cp = new ReportViewCustomColumnModel();
                            viewModel.Columns.Add(cp);
                        }

                        cp.ConstructValue = c.Expression;
                        cp.ColumnType = c.PropertyType;
                    }

                    // prop now refers to whichever column was kept or created, so both branches
                    // get the display name and name here.
                    prop.DisplayName = c.DisplayName;
                    prop.Name = c.Name;
                }
            }
        }
    }
}
