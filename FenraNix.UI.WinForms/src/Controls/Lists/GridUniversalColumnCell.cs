/*
 * A DataGridView text cell that lets the bound data source restyle each row's cell and draws an
 * image next to the text. GetStyle asks the grid's DataSource for a per-row, per-column style, but
 * only when the source implements the provider interface. GetFormattedValue folds that style into
 * the cell style, and OnContentClick reads the style's hyperlink. Paint takes the icon from
 * cellStyle.Tag, where formatting stores it. Paint then draws the background, border and image
 * itself and passes a narrowed text area to the base painter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class GridUniversalColumnCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// The cast throws InvalidCastException if the cell sits in any other column type.
        /// </summary>
        public new GridUniversalColumn OwningColumn => (GridUniversalColumn)base.OwningColumn;

        private Components.Styles.IGridCellStyle GetStyle(int rowIndex)
        {
            // The header row (index -1) and data sources without the provider interface both yield
            // null, so callers must null-check.
            if (rowIndex >= 0 && DataGridView.DataSource is Components.Styles.IGridCellStyleProvider styleProvider)
                return styleProvider.GetCellStyle(rowIndex, OwningColumn.DataPropertyName);

            return null;
        }

        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            base.OnContentClick(e);

            var cellStyle = GetStyle(e.RowIndex);
            // A whitespace-only hyperlink counts as none; otherwise the link text is shown in a
            // message box.
            if (cellStyle != null && !string.IsNullOrWhiteSpace(cellStyle.Hyperlink))
                MessageBox.Show(cellStyle.Hyperlink);
        }
        protected override object GetValue(int rowIndex)
        {
            if (rowIndex >= 0)
            {
                var col = OwningColumn;
                // An empty data property name means the column is bound to no member, so the cell
                // shows the whole row object's ToString.
                if (col?.DataPropertyName == string.Empty)
                {
                    var item = DataGridView.Rows[rowIndex].DataBoundItem;
                    // Rows with no bound item fall through to the base value.
                    if (item != null)
                        return item.ToString();
                }
            }

            return base.GetValue(rowIndex);
        }
        protected override object GetFormattedValue(object cellValue, int rowIndex,
            ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // cellStyle is passed by ref, so every change below reaches the caller and later
            // Paint; only style fields that are not default override the grid's values.
            var rowStyle = GetStyle(rowIndex);
            if (rowStyle != null)
            {
                if (!rowStyle.BackColor.IsDefault)
                    cellStyle.BackColor = rowStyle.BackColor.ToColor(cellStyle.BackColor);
                if (!rowStyle.ForeColor.IsDefault)
                    cellStyle.ForeColor = rowStyle.ForeColor.ToColor(cellStyle.ForeColor);
                // All three mappings keep the content vertically centred; any other alignment
                // value leaves the grid's alignment unchanged.
                if (rowStyle.Alignment != null)
                    switch (rowStyle.Alignment)
                    {
                        case UIAlignment.Start:
                            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                            break;
                        case UIAlignment.Center:
                            cellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            break;
                        case UIAlignment.End:
                            cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            break;
                    }
                if (!rowStyle.Font.IsDefault)
                    cellStyle.Font = rowStyle.Font.ToFont(cellStyle.Font);
                // Tag carries the icon to Paint, which uses it only if it is an Image.
                if (rowStyle.Icon != null)
                    cellStyle.Tag = rowStyle.Icon;
                if (!string.IsNullOrWhiteSpace(rowStyle.Hyperlink))
                    cellStyle.Font = new Font(cellStyle.Font, cellStyle.Font.Style | FontStyle.Underline);
                // The caption replaces the value before enum and time span formatting, so a
                // caption of those types is converted as well.
                if (rowStyle.CustomCaption)
                    cellValue = rowStyle.Caption;
            }

            // An enum without a display descriptor keeps its raw value and is formatted by the
            // base class.
            if (cellValue is Enum enumValue)
            {
                var displayDescriptor = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(cellValue);
                if (displayDescriptor != null)
                    cellValue = displayDescriptor.DisplayName;
            }
            else if (cellValue is TimeSpan timeSpanValue)
                cellValue = timeSpanValue.ToLongString();

            return base.GetFormattedValue(cellValue, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Background and border are painted here and their bits are cleared with XOR, which is
            // valid because each bit was just tested as set; this stops base.Paint from painting
            // over the image.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                // A selected cell whose style changed the back color keeps that color and gets an
                // outline in the selection color instead of a full selection fill.
                if (Selected && DataGridView.DefaultCellStyle.BackColor != cellStyle.BackColor)
                {
                    using (var brush = new SolidBrush(cellStyle.BackColor))
                        graphics.FillRectangle(brush, cellBounds);
                    // The size guard keeps the shrunken outline rectangle positive.
                    if (cellBounds.Width > 2 && cellBounds.Height > 2)
                        using (var pen = new Pen(cellStyle.SelectionBackColor))
                            graphics.DrawRectangle(pen, new Rectangle(cellBounds.Left, cellBounds.Top, cellBounds.Width - 2, cellBounds.Height - 2));
                }
                else
                    using (var brush = new SolidBrush(Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                        graphics.FillRectangle(brush, cellBounds);

                paintParts ^= DataGridViewPaintParts.Background;
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                paintParts ^= DataGridViewPaintParts.Border;
            }

            // Images are drawn only in cells at least 12 by 12 pixels.
            if (cellBounds.Width >= 12 && cellBounds.Height >= 12)
            {
                // Image priority: the value itself, then the style icon from Tag, then the
                // column's image provider applied to the value.
                var image = value as Image;
                if (image == null && cellStyle.Tag is Image tagImage)
                    image = tagImage;
                if (image == null)
                {
                    var imageProvider = OwningColumn.ImageProvider;
                    if (imageProvider != null)
                        image = imageProvider.GetImage(value).ToImage();
                }

                if (image != null)
                {
                    var imageSizeF = ImageHelper.ImageScale(image.Width, image.Height, cellBounds.Width - 4, cellBounds.Height - 4);
                    var imageSize = imageSizeF.ToSize();
                    // The gap is half the spare width, clamped to 0..4; for example a 100 px cell
                    // with a 16 px image gives min(4, 42) = 4.
                    var border = Math.Max(0, Math.Min(4, (cellBounds.Width - imageSize.Width) / 2));
                    // X is provisional and is set by the alignment switch; Y centres the image
                    // vertically.
                    var imageBounds = new Rectangle(border, cellBounds.Y + (cellBounds.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);

                    switch (cellStyle.Alignment)
                    {
                        case DataGridViewContentAlignment.TopRight:
                        case DataGridViewContentAlignment.MiddleRight:
                        case DataGridViewContentAlignment.BottomRight:
                            {
                                // Right-aligned: for a cell at X 0 and width 100 with a 16 px
                                // image and a 4 px gap, the image goes at X 80 and the text width
                                // drops to 76.
                                imageBounds.X = cellBounds.Right - imageSize.Width - border;

                                cellBounds.Width -= imageBounds.Width + border * 2;

                                break;
                            }

                        default:
                            {
                                // Every other alignment puts the image on the left; with the same
                                // numbers the image sits at X 4 and the text starts at X 24 with
                                // width 76.
                                imageBounds.X = cellBounds.X + border;

                                cellBounds.X += imageSize.Width + border * 2;
                                cellBounds.Width -= imageBounds.Width + border * 2;

                                break;
                            }
                    }

                    graphics.DrawImage(image, imageBounds);
                }
            }

            // Image-only columns skip the text, so the narrowed bounds are used only when text is
            // drawn.
            if (!OwningColumn.ImageOnly)
            {
                // Floating and decimal values ignore the formatted value and are drawn with three
                // decimals in the current culture, for example 2.5 as "2.500".
                if (value is float || value is double || value is decimal)
                    formattedValue = string.Format("{0:0.000}", value);

                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
