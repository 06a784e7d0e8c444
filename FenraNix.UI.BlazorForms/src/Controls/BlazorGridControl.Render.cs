/*
 * Renders the grid as a table inside a container div, with the pagination control after it. The
 * table is built from the precomputed item layout and the rows of the current view. One data row
 * may span several table rows, and its cells are placed from a column-by-row cell grid that
 * carries spans and skip flags. Parts that appear only sometimes are wrapped in fixed-size
 * sections or replaced by Skip, so the sequence numbers stay stable from render to render.
 */
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.Components;

namespace FenraNix.UI.BlazorForms.Controls
{
    public partial class BlazorGridControl
    {
        public bool AllowNewItem { get; set; }

        /// <summary>
        /// A table: the column headers, then per row an optional group header, the item rows and,
        /// when expanded, the details row; the pagination below it.
        /// </summary>
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            builder.AddAttribute(CssClasses.TableContainer);

            // The layout is read once into a local, so this render uses a single layout; when it
            // is null only the container div and the pagination are rendered.
            var layout = _itemLayout;
            if (layout != null)
            {
                builder.OpenElement("table");
                builder.AddAttribute(CssClasses.Table);

                // The header is left out when column headers are hidden or when the layout shows
                // details only.
                if (ColumnHeadersVisible && !layout.IsDetailsOnly)
                {
                    builder.OpenElement("thead");
                    RenderColumnsHeader(builder);
                    builder.CloseElement();
                }

                builder.OpenElement("tbody");
                builder.Foreach(_currentViewRows, row => RenderRow(builder, layout, row));
                builder.CloseElement();

                builder.CloseElement();
            }

            RenderChild(builder, _pagination);
            builder.CloseElement();
        }

        private void RenderRow(DynamicRenderTreeBuilder builder, ItemLayout layout, RowInfo row)
        {
            // The group header is in a section of ten, so rows with and without group text keep
            // the same sequence numbering for what follows.
            using (builder.CreateSection(10))
            {
                if (row.GroupText != null)
                {
                    builder.OpenElement("tr");
                    builder.AddAttribute(CssClasses.TableGroup);
                    builder.OpenElement("td");
                    builder.AddAttribute("colspan", layout.TotalTableColumnCount.ToString(CultureInfo.InvariantCulture));
                    builder.AddContent(row.GroupText);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // The details row is shown when the layout has details and either all are expanded,
            // this row's index is expanded, or the layout is details-only.
            var hasDetails = layout.HasDetails && (_expandedAllDetails || _expandedDetailsRowIndexes.Contains(row.Index) || layout.IsDetailsOnly);
            for (var i = 0; i < layout.ItemRowCount; i++)
            {
                // Each physical tr is keyed by (row.Handle, i), which follows the row's handle
                // rather than its position; with ItemRowCount 2 the keys are (h, 0) and (h, 1).
                builder.OpenElementWithKey("tr", (row.Handle, i));
                // Only the first table row of a data row gets the row id, and the rest get null.
                builder.AddAttribute("id", i == 0 ? GetRowId(row.Index) : null);
                // Focus takes precedence over selection: a row that is both focused and selected
                // gets table-active.
                builder.AddAttribute("class", row.IsFocused ? "table-active" : row.IsSelected ? "table-primary" : null);
                builder.AddMouseEvent("onclick", e => OnRowClick(row, e));
                builder.AddMouseEvent("onmouseup", e => OnRowMenu(row, e));

                // The selection cell and the expand cell are written only in the first table row
                // of each data row.
                if (layout.IsSelectedColumnVisible && i == 0)
                    RenderSelectedColumnCell(builder, row, hasDetails);

                for (var j = 0; j < layout.TableColumnCount; j++)
                {
                    // ItemCells is indexed as [column, row within the item].
                    var cellLayout = layout.ItemCells[j, i];
                    // Cells flagged Skip produce no td at all.
                    if (cellLayout.Skip)
                        continue;

                    // A negative ColumnIndex gives an empty td that has no column and no content.
                    var column = cellLayout.ColumnIndex >= 0 ? layout.Columns[cellLayout.ColumnIndex] : null;
                    builder.OpenElement("td");
                    if (cellLayout.ColumnSpan > 1)
                        builder.AddAttribute("colspan", cellLayout.ColumnSpan.ToString(CultureInfo.InvariantCulture));
                    if (cellLayout.RowSpan > 1)
                        builder.AddAttribute("rowspan", cellLayout.RowSpan.ToString(CultureInfo.InvariantCulture));
                    // When there is no selection column, the first data cell carries the row's
                    // state attributes.
                    if (j == 0 && !layout.IsSelectedColumnVisible)
                        RenderDataStateAttributes(builder, row);

                    // The cell is matched to its column by reference, with a linear search through
                    // the row's cells.
                    var cell = column == null ? null : row.Cells.FirstOrDefault(x => x.Column == column);
                    if (cell != null)
                        RenderCellContent(builder, cell);
                    builder.CloseElement();
                }

                if (layout.HasExpandDetailsButton && i == 0)
                    RenderExpandDetailsColumnCell(builder, row, hasDetails);

                builder.CloseElement();
            }

            using (builder.CreateSection(10))
            {
                if (hasDetails)
                {
                    builder.OpenElement("tr");
                    builder.AddAttribute(CssClasses.TableItemDetails);
                    builder.OpenElement("td");
                    builder.AddAttribute("colspan", layout.TableColumnCount.ToString(CultureInfo.InvariantCulture));
                    RenderDetailContent(builder, row);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        /// <summary>
        /// The cell's icon, then its caption (a link when the cell has one).
        /// </summary>
        private void RenderCellContent(DynamicRenderTreeBuilder builder, CellInfo cell)
        {
            var content = cell.Content;
            if (content == null)
                return;

            // Skip(6) stands in for the image when there is no icon, so the text after it keeps
            // the same sequence positions.
            if (content.Icon != null)
                BlazorRenderHelper.RenderImage(builder, BlazorFormsTypeConverter.GetImageMarkup(content.Icon, content.Color));
            else
                builder.Skip(6);

            // Boolean values are shown as a check mark or as nothing; every other value shows its
            // Caption.
            var text = content.Value is bool b ? (b ? "✓" : string.Empty) : content.Caption;
            if (!string.IsNullOrEmpty(content.Link))
            {
                builder.OpenElement("a");
                // The link is an anchor with an empty href whose click calls OnLinkEnter for this
                // cell.
                builder.AddEmptyHrefAttribute();
                builder.AddAttribute("onclick", (Action)(() => OnLinkEnter(cell)));
                builder.AddContent(text);
                builder.CloseElement();
            }
            else
                builder.AddContent(text);
        }
    }
}
