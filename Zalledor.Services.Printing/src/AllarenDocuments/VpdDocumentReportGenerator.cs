using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.BarCode.Native;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;

namespace Zalledor.Services.Printing.AllarenDocuments
{
    // HACK: выставить s_onlyDevExpressClasses = true при запуске в демо-версии DevExpress:
    // демо-версия работает некорректно при использовании пользовательских классов
    //
    // BE CAREFUL: setting s_onlyDevExpressClasses = true in demo version of DevExpress:
    // demo version works incorrect with using of custom classes
    //
    /// <summary>
    /// Represents the methods that create reports compatible with Zalledor VEDO.
    /// </summary>
    internal class VpdDocumentReportGenerator : IDisposable
    {
        // Permissible difference in tenths of a millimeter between Padding.Right of VpdPageMargin and VpdTable,
        // when width of page with this margins allow to place VpdTable without spare space and it is equal to table width.
        //
        private const int RightMarginTolerance = 30;

        // When a table cell in the ReportBuilder's preview regime has a long height that doesn't fit on a single page,
        // it triggers a page break, and an extra page appears in preview. This additional cell height is used
        // to reduce cell height but not remove it from the result, only in case when a cell has long text.
        //
        private const float AdditionalCellHeight = -4.29f;

        // Default report fonts
        private List<FontContainer> m_fonts = new List<FontContainer>();

        private static bool s_onlyDevExpressClasses = false;

        /// <summary>
        /// Creates the <see cref="XtraReport"/> that contains all elements and sections specified in given <see cref="VpdDocument"/>.
        /// </summary>
        /// <param name="document">
        /// The <see cref="VpdDocument"/> instance that used for report creation.
        /// </param>
        /// <returns>
        /// New <see cref="XtraReport"/> that shows all elements and sections with same appearance as interactive VPD.
        /// </returns>
        public XtraReport CreateReport(VpdDocument document)
        {
            // The main XtraReport is used as temporary layout element.
            XtraReport report = s_onlyDevExpressClasses ? new XtraReport() : new XtraReportWithPostProcessing();
            report.ReportUnit = ReportUnit.TenthsOfAMillimeter;
            report.PaperKind = PaperKind.A4;

            // Margins are in tenths of a millimeter. The right one is reduced by
            // RightMarginTolerance and clamped at 0, so a table exactly as wide as the VPD content
            // still fits (right 15 mm gives 150 - 30 = 120). Top and bottom are 0 because the
            // margin bands below provide the VPD top and bottom space.
            report.Margins = new Margins(
                document.PageMargin.Left * 10,
                Math.Max(0, document.PageMargin.Right * 10 - RightMarginTolerance),
                0,
                0);

            report.Font = GetFont(document.Style);
            report.Landscape = document.HorizontalOrientation;
            report.VerticalContentSplitting = VerticalContentSplitting.Smart;
            report.SnappingMode = SnappingMode.SnapToGrid;
            report.SnapGridSize = 1;

            // Content width uses the full VPD margins, not the tolerance-reduced right one, so
            // percentages match VPD. For A4 portrait with left 20 mm and right 15 mm: 2100 - 350 =
            // 1750.
            int pageWidth = report.PageWidth - (document.PageMargin.Left + document.PageMargin.Right) * 10;
            // Adds the band to the report before filling it, so the controls created inside
            // FillBand already belong to this report.
            Action<Band, VpdSection, bool> fillBand = (band, section, keepTogether) =>
            {
                report.Bands.Add(band);
                FillBand(band, section, pageWidth, keepTogether);
            };

            // Top margin of report appears as defined in VPD, but top and bottom margins of DevExpress report is allways at top and bottom of page.
            // They are not compatible. So we need to add extra bands for "fly" labels with bottom vertical alignment.
            //
            TopMarginBand topMarginBand = new TopMarginBand();
            report.Bands.Add(topMarginBand);
            // Margin band heights are the VPD top and bottom margins; fly elements are placed
            // inside these bands.
            topMarginBand.HeightF = document.PageMargin.Top * 10;

            BottomMarginBand bottomMarginBand = new BottomMarginBand();
            report.Bands.Add(bottomMarginBand);
            bottomMarginBand.HeightF = document.PageMargin.Bottom * 10;

            foreach (VpdFlyElement element in document.FlyElements)
            {
                Band elementBand;
                // Elements aligned to the far vertical margin go in the bottom margin band; all
                // others go in the top band.
                if (element.VerticalAlignment == VpdFlyElementAlignment.AfterFarMargin || element.VerticalAlignment == VpdFlyElementAlignment.BeforeFarMargin)
                    elementBand = bottomMarginBand;
                else
                    elementBand = topMarginBand;

                // For far-side horizontal alignment, XOffset is measured from the right edge of
                // the content area.
                bool rightSideAlign = element.HorizontalAlignment == VpdFlyElementAlignment.AfterFarMargin || element.HorizontalAlignment == VpdFlyElementAlignment.BeforeFarMargin;
                float barCodeTopMargin = 0;

                XRControl createdControl = null;
                if (element.ElementType == VpdElementType.String)
                {
                    var label = new XRLabel();
                    elementBand.Controls.Add(label);
                    createdControl = label;

                    label.Text = element.Value;
                    FillLabel(label, element.Style);
                }
                else if (element.ElementType == VpdElementType.Html || element.ElementType == VpdElementType.HtmlFile)
                {
                    var label = new XRRichText();
                    elementBand.Controls.Add(label);
                    createdControl = label;

                    FillHtml(label, element.Style, element.Value, element.ElementType == VpdElementType.HtmlFile);
                }
                else if (element.ElementType == VpdElementType.BarCode)
                {
                    var barCode = new XRBarCode();
                    elementBand.Controls.Add(barCode);
                    createdControl = barCode;

                    // Fly bar codes are always horizontal.
                    FillBarCode(barCode, element.Style, element.ElementTypeKind, element.Value, true);
                    // Moves the bar code down 5 units and shrinks it by 5, so the total area it
                    // occupies is unchanged.
                    barCodeTopMargin = 5;
                    barCode.HeightF -= 5;
                }
                else if (element.ElementType == VpdElementType.Image)
                {
                    var pictureBox = new XRPictureBox();
                    elementBand.Controls.Add(pictureBox);
                    createdControl = pictureBox;

                    FillPictureBox(pictureBox, element.Style, element.Image);
                }

                if (createdControl != null)
                {
                    // Bar codes keep the size set by FillBarCode; other elements take it from the
                    // VPD width and height. Percent height is relative to the margin band height.
                    if (element.ElementType != VpdElementType.BarCode)
                    {
                        createdControl.WidthF  = GetLengthInTenthsOfAMillimeter(element.Width,  pageWidth);
                        createdControl.HeightF = GetLengthInTenthsOfAMillimeter(element.Height, elementBand.HeightF);
                    }
                    // Inaccuracy of BarCodes leads to clipping of HRI (Human-readable interpretation).
                    // So there is barCodeTopMargin=5 for avoiding of it. Making code little bit higher do not make it much uglier.
                    createdControl.LocationF = new PointF((rightSideAlign ? pageWidth - createdControl.WidthF : 0) + element.XOffset * 10, element.YOffset * 10 + barCodeTopMargin);
                }
            }

            // Document header and footer has fixed size elements, and we tried to use default VPD behavior.
            // At VPD it is not a band, but header or footer can take a place of whole page if content is very big.
            // KeepTogether set to false when multipage header or footer is allowed, so a big header or footer will be split on pages.
            //
            Band documentHeader;
            // ReportHeaderBand is printed once per report; GroupHeaderBand is used otherwise. The
            // same applies to the footer below.
            if (document.FlipHeaders)
                documentHeader = new ReportHeaderBand();
            else
                documentHeader = new GroupHeaderBand();

            Band documentFooter;
            if (document.FlipFooters)
                documentFooter = new ReportFooterBand();
            else
                documentFooter = new GroupFooterBand();

            // KeepTogether must be set before FillBand, because tables copy it via the
            // keepTogether argument only for their own setting.
            documentHeader.KeepTogether = !document.AllowMultipageDocumentHeader;
            documentFooter.KeepTogether = !document.AllowMultipageDocumentFooter;

            fillBand(new PageHeaderBand(), document.PageHeader, true);
            fillBand(documentHeader, document.DocumentHeader, true);
            // Height defined by "Event (NewPage)" in document produced by VPD ReportPrinter with qty=0.
            fillBand(new DetailBand() { HeightF = 10 }, document.Content, false);
            fillBand(documentFooter, document.DocumentFooter, true);
            fillBand(new PageFooterBand(), document.PageFooter, true);

            // Creation of document for knowing all number of pages.
            report.CreateDocument(false);

            return report;
        }

        private void FillBand(Band band, VpdSection section, float maxWidth, bool keepTogether)
        {
            // Section can have more than one table.
            // Each element is tuple of processed table and its top and bottom offsets.
            List<Tuple<VpdTable, float, float>> processedTables = new List<Tuple<VpdTable, float, float>>();
            foreach (VpdTable table in section.Tables)
            {
                VpdTable relatedTable = section.GetRelatedTable(table);
                // A related table must appear earlier in section.Tables, or First throws. With
                // RelatedToTop it starts at the related table's top, otherwise at its bottom. An
                // unrelated table starts below the lowest table placed so far, or at 0 for the
                // first one.
                float tableTopOffset =
                    relatedTable != null
                    ? table.RelatedToTop
                        ? processedTables.First(i => i.Item1 == relatedTable).Item2
                        : processedTables.First(i => i.Item1 == relatedTable).Item3
                    : processedTables.Count > 0
                        ? processedTables.Max(i => i.Item3)
                        : 0;

                // A table without rows takes no space, but still serves as an anchor for related tables.
                //
                if (table.Rows.Count == 0)
                {
                    // Top and bottom offsets are equal, so tables placed after it start at the
                    // same position.
                    processedTables.Add(new Tuple<VpdTable, float, float>(table, tableTopOffset, tableTopOffset));
                    continue;
                }

                XRTable xrTable = new XRTableWithKnownWeights();
                band.Controls.Add(xrTable);

                FillTable(xrTable, table, maxWidth);

                float xOffset =
                    table.Style.Alignment == VpdAlignment.Center
                        ? (maxWidth - xrTable.WidthF) / 2
                        : table.Style.Alignment == VpdAlignment.Far
                            ? maxWidth - xrTable.WidthF
                            : 0;
                // The unit is millimeters, so these are just value * 10; the float.MaxValue limit
                // is never used.
                float xShift = GetLengthInTenthsOfAMillimeter(new VpdLength(VpdSizeUnit.MillimetersOrCharacters, table.ShiftXInMillimeters), float.MaxValue);
                float yShift = GetLengthInTenthsOfAMillimeter(new VpdLength(VpdSizeUnit.MillimetersOrCharacters, table.ShiftYInMillimeters), float.MaxValue);
                xrTable.LocationF = new PointF(xOffset + xShift, tableTopOffset + yShift);

                // backward compatibility for all VPD versions
                xrTable.KeepTogether = keepTogether;
                // BottomF is read after LocationF and FillTable, so it includes the shift and the
                // final height.
                processedTables.Add(new Tuple<VpdTable, float, float>(table, tableTopOffset, xrTable.BottomF));
            }
        }

        // Length of object can be (and, usually) less than 100%, to fill free width after another object in VPD.
        //
        private void FillTable(XRTable xrTable, VpdTable table, float maxWidth)
        {
            // An explicit table width narrows the available width; a percent width is taken of the
            // width passed in.
            if (table.Width.HasValue)
                maxWidth = GetLengthInTenthsOfAMillimeter(table.Width.Value, maxWidth);

            float[] columnWidths = GetTableColumnsWidths(xrTable, table, maxWidth);

            xrTable.BeginInit();

            foreach (VpdTableRow row in table.Rows)
            {
                XRTableRow xrRow = new XRTableRow();
                xrTable.Rows.Add(xrRow);

                // backward compatibility for VPD 2.0.0.58 and earlier
                xrRow.KeepTogether = row.KeepTogether;

                int columnIndex = 0;
                foreach (VpdTableCell cell in row.Cells)
                {
                    // Cells beyond the computed columns are dropped.
                    if (columnIndex >= columnWidths.Length)
                        break;

                    float width = columnWidths[columnIndex++];
                    // A spanned cell takes the sum of the widths of the columns it covers.
                    for (int spanIndex = 1; spanIndex < cell.ColSpan; spanIndex++)
                    {
                        width += columnWidths[columnIndex++];
                    }
                    // Zero-width cells create no control, but their columns are still consumed, so
                    // later cells stay in their own columns.
                    if (width == 0)
                        continue;

                    XRTableCell xrCell =
                        s_onlyDevExpressClasses
                        ? new XRTableCell()
                        : new XRTableCellWithMinimalHeight { VpdCell = cell, VpdRow = row }
                        ;

                    xrRow.Cells.Add(xrCell);
                    // backward compatibility for VPD 2.0.0.58 and earlier
                    xrCell.KeepTogether = cell.KeepTogether;
                    // CanShrink lets cells with short content become smaller than their set
                    // height.
                    xrCell.CanShrink = true;
                    xrCell.Padding = new PaddingInfo(3, 3, 0, 0, GraphicsUnit.Pixel);
                    xrCell.WidthF = width;
                    FillLabel(xrCell, cell.Style);

                    if (cell.ElementType == VpdElementType.String)
                    {
                        xrCell.Text = cell.Value;
                        xrCell.Multiline = cell.AllowBreakLine;
                        // Only plain text cells get page-number placeholders replaced.
                        AddTextRefreshEvent(xrCell);
                    }
                    else if (cell.ElementType == VpdElementType.Html || cell.ElementType == VpdElementType.HtmlFile)
                    {
                        var richText = new XRRichText();
                        xrCell.Controls.Add(richText);
                        richText.WidthF = width;
                        FillHtml(richText, cell.Style, cell.Value, cell.ElementType == VpdElementType.HtmlFile);
                    }
                    else if (cell.ElementType == VpdElementType.BarCode)
                    {
                        var barCode = new XRBarCode();
                        xrCell.Controls.Add(barCode);
                        barCode.WidthF = width;
                        FillBarCode(barCode, cell.Style, cell.ElementTypeKind, cell.Value, false);
                        // The symbology may widen the bar code beyond the cell; it is clamped to
                        // the cell width.
                        if (barCode.WidthF > width)
                            barCode.WidthF = width;

                        float barCodeHorOffset =
                            cell.Style.Alignment == VpdAlignment.Center
                                ? (xrCell.WidthF - barCode.WidthF) / 2
                                : cell.Style.Alignment == VpdAlignment.Far
                                    ? xrCell.WidthF - barCode.WidthF
                                    : 0;
                        // The offset is clamped to 0, so the bar code never starts left of the
                        // cell.
                        barCode.LocationF = new PointF(Math.Max(0, barCodeHorOffset), 0);

                        // barCode need more space, then default cell padding
                        xrCell.Padding = new PaddingInfo(20, 20, 15, 15, GraphicsUnit.Document);
                    }
                    else if (cell.ElementType == VpdElementType.Image)
                    {
                        var pictureBox = new XRPictureBox();
                        xrCell.Controls.Add(pictureBox);
                        pictureBox.WidthF = width;
                        FillPictureBox(pictureBox, cell.Style, cell.Image);
                    }
                    else if (cell.ElementType == VpdElementType.Table)
                    {
                        VpdTable table1 = cell.InnerTable;
                        var xrTable1 = new XRTableWithKnownWeights();
                        xrCell.Controls.Add(xrTable1);
                        // Nested tables are filled recursively, using the cell width as their
                        // maximum.
                        FillTable(xrTable1, table1, width);

                        float xOffset =
                            table1.Style.Alignment == VpdAlignment.Center
                                ? (xrCell.WidthF - xrTable1.WidthF) / 2
                                : table1.Style.Alignment == VpdAlignment.Far
                                    ? xrCell.WidthF - xrTable1.WidthF
                                    : 0;
                        float yOffset = GetLengthInTenthsOfAMillimeter(new VpdLength(VpdSizeUnit.MillimetersOrCharacters, table1.ShiftYInMillimeters), float.MaxValue);
                        xrTable1.LocationF = new PointF(xOffset, yOffset);
                    }

                    // Turns on the extra summary pass only when some row or cell uses summaries. A
                    // plain XtraReport is left unchanged.
                    if (row.SummaryValues.Count > 0 || cell.HasSummaryFormat)
                    {
                        if (xrCell.Report is XtraReportWithPostProcessing report)
                            report.SummaryProcessing = true;
                    }
                }

                // The row is given the full available width; the table width is then set to the
                // sum of its columns.
                xrRow.WidthF = maxWidth;
            }

            // Example: columns of 400, 500 and 600 with maxWidth 1750 give a table 1500 wide.
            xrTable.WidthF = Math.Min(maxWidth, columnWidths.Sum());
            xrTable.AdjustSize();
            xrTable.EndInit();
        }


        private void FillLabel(XRLabel label, VpdStyle style)
        {
            label.Font = GetFont(style);
            label.BackColor = style.BackColor;
            label.Borders = GetBorder(style.Border);
            label.BorderWidth = 1;
            label.TextAlignment = GetTextAlignment(style.Alignment);
        }

        private void FillHtml(XRRichText label, VpdStyle style, string htmlFile, bool isFile)
        {
            label.Font = GetFont(style);
            label.BackColor = style.BackColor;
            label.Borders = GetBorder(style.Border);
            label.BorderWidth = 0;
            label.TextAlignment = GetTextAlignment(style.Alignment);
            if (isFile)
                label.LoadFile(htmlFile, XRRichTextStreamType.HtmlText);
            else
                label.Html = htmlFile;
        }

        private void FillBarCode(XRBarCode barCode, VpdStyle style, string kind, string text, bool forceHorizontal)
        {
            (string Type, bool Vertical, int Width, int Height, bool HasText) bcType = VpdBarCodeHelper.FromKind(kind, forceHorizontal);
            // A vertical bar code is rotated, so its width and height are swapped before being
            // applied.
            if (bcType.Vertical)
            {
                int tmp = bcType.Width;
                bcType.Width = bcType.Height;
                bcType.Height = tmp;
            }

            barCode.Borders = BorderSide.None;
            barCode.BarCodeOrientation = bcType.Vertical ? BarCodeOrientation.RotateLeft : BarCodeOrientation.Normal;
            // WidthF/HeightF are taken from bcType.Width and bcType.Height when they are set
            if (bcType.Width > 0)
                barCode.WidthF = bcType.Width;

            if (bcType.Height > 0)
                barCode.HeightF = bcType.Height;

            barCode.ShowText = bcType.HasText;
            barCode.Text = text;

            var symbologyText = bcType.Type;
            // GS1 DataBar для штрихкодов с продуктами
            if (string.Equals(symbologyText, "gs1", StringComparison.OrdinalIgnoreCase))
                symbologyText = "DataBar";

            // The name is parsed case-insensitively. An unknown name, or a symbology not listed
            // below, leaves the control's default symbology in place.
            if (Enum.TryParse(symbologyText, true, out BarCodeSymbology symbology))
            {
                BarCodeGeneratorBase generatorBase;
                switch (symbology)
                {
                    case BarCodeSymbology.Codabar: generatorBase = new CodabarGenerator(); break;
                    case BarCodeSymbology.Industrial2of5: generatorBase = new Industrial2of5Generator(); break;
                    case BarCodeSymbology.Interleaved2of5: generatorBase = new Interleaved2of5Generator(); break;
                    case BarCodeSymbology.Code39: generatorBase = new Code39Generator(); break;
                    case BarCodeSymbology.Code39Extended: generatorBase = new Code39ExtendedGenerator(); break;
                    case BarCodeSymbology.Code93: generatorBase = new Code93Generator(); break;
                    case BarCodeSymbology.Code93Extended: generatorBase = new Code93ExtendedGenerator(); break;
                    //Added in ReportBuilder Ver.2 ↓
                    case BarCodeSymbology.Code128: generatorBase = new Code128Generator(); break;
                    case BarCodeSymbology.Code11: generatorBase = new Code11Generator(); break;
                    case BarCodeSymbology.CodeMSI: generatorBase = new CodeMSIGenerator(); break;
                    case BarCodeSymbology.PostNet: generatorBase = new PostNetGenerator(); break;
                    case BarCodeSymbology.EAN13: generatorBase = new EAN13Generator(); break;
                    case BarCodeSymbology.UPCA: generatorBase = new UPCAGenerator(); break;
                    case BarCodeSymbology.EAN8: generatorBase = new EAN8Generator(); break;
                    case BarCodeSymbology.EAN128: generatorBase = new EAN128Generator(); break;
                    case BarCodeSymbology.UPCSupplemental2: generatorBase = new UPCSupplemental2Generator(); break;
                    case BarCodeSymbology.UPCSupplemental5: generatorBase = new UPCSupplemental5Generator(); break;
                    case BarCodeSymbology.UPCE0: generatorBase = new UPCE0Generator(); break;
                    case BarCodeSymbology.UPCE1: generatorBase = new UPCE1Generator(); break;
                    case BarCodeSymbology.Matrix2of5: generatorBase = new Matrix2of5Generator(); break;
                    case BarCodeSymbology.PDF417: generatorBase = new PDF417Generator(); break;
                    case BarCodeSymbology.DataMatrix: generatorBase = new DataMatrixGenerator(); break;
                    // Byte compaction encodes any character of the text.
                    case BarCodeSymbology.QRCode: generatorBase = new QRCodeGenerator() { CompactionMode = QRCodeCompactionMode.Byte }; break;
                    case BarCodeSymbology.IntelligentMail: generatorBase = new IntelligentMailGenerator(); break;
                    //Added in ReportBulder 4.7.2 or later
                    case BarCodeSymbology.DataMatrixGS1: generatorBase = new DataMatrixGS1Generator(); break;
                    case BarCodeSymbology.ITF14: generatorBase = new ITF14Generator(); break;
                    case BarCodeSymbology.DataBar: generatorBase = new DataBarGenerator(); break;
                    case BarCodeSymbology.IntelligentMailPackage: generatorBase = new IntelligentMailPackageGenerator(); break;
                    default: generatorBase = null; break;
                }
                if (generatorBase != null)
                    barCode.Symbology = generatorBase;
            }
            // ReportBuilder требует чтобы указанный размер был квадратным
            if (barCode.Symbology is BarCode2DGenerator && barCode.HeightF < barCode.WidthF)
                barCode.HeightF = barCode.WidthF;

            // AutoModule derives the bar width from the control size.
            barCode.AutoModule = true;
        }

        private void FillPictureBox(XRPictureBox pictureBox, VpdStyle style, Image image)
        {
            // Without an image, the box takes no height.
            if (image == null)
            {
                pictureBox.HeightF = 0;
                return;
            }

            // The image size is converted from 96 DPI to the control's units.
            SizeF imageSize = GraphicsUnitConverter.Convert(PSNativeMethods.GetResolutionImageSize(image), 96, pictureBox.Dpi);
            // Images are only scaled down, never up. Example: box width 500, image 1000x400 gives
            // a multiplier of 0.5 and a height of 200.
            float multiplierOfSize = pictureBox.WidthF > imageSize.Width ? 1 : pictureBox.WidthF / imageSize.Width;
            float heightF = imageSize.Height * multiplierOfSize;
            pictureBox.HeightF = heightF;

            pictureBox.Sizing = ImageSizeMode.ZoomImage;
            pictureBox.ImageAlignment = GetImageAlignment(style.Alignment);
            pictureBox.TextAlignment = TextAlignment.TopLeft;
            pictureBox.Image = image;
        }

        // Calculation of table columns width based on Aspose in VPD. There are three functionality:
        // 1. Each column need to be resized relative of text length in it, relative to table width.
        // 2. VPD use bold font size 10 pt for calculating, and it is avoid 1pt spare space between symbols.
        // 3. Size of float column can be defined in VPD, to prevent too big height of row with typical amount of text (see table report).
        //
        private float[] GetTableColumnsWidths(XRTable xrTable, VpdTable table, float maxLength)
        {
            return table.GetTableColumnsWidths(maxLength, GetLengthInTenthsOfAMillimeter, (cell, text, maxWidth) =>
            {
                // A column with no width left reports 0 width.
                if (maxWidth <= 0)
                    return 0;

                Font sizeCalcFont = GetFont(cell.Style);
                SizeF sizeF = BrickGraphics.MeasureString(
                    text,
                    sizeCalcFont,
                    (int)Math.Max(1, maxWidth / 10),
                    StringFormat.GenericDefault,
                    GraphicsUnit.Millimeter);

                // HACK: another macro for ReportBuilder: allows to show larger and higher numbers without box overlap
                if (cell.HasSummaryFormat && cell.SummaryFormatInfo[0].DecimalPlaces >= 2)
                {
                    SizeF enlargeSizeF = BrickGraphics.MeasureString(
                        "10 000 000,00",
                        sizeCalcFont,
                        (int)Math.Max(1, maxWidth / 10),
                        StringFormat.GenericDefault,
                        GraphicsUnit.Millimeter);

                    // Avoiding of horizontal table size too large
                    if (enlargeSizeF.Width > sizeF.Width)
                        sizeF = enlargeSizeF;
                }

                // Converts millimeters to tenths and adds 10 for padding. Example: 12.34 mm gives
                // round(123.4 + 10) = 133, capped at maxWidth.
                return Math.Min(maxWidth, (float)Math.Round(sizeF.Width * 10 + 10));
            });
        }

        // Size of object can be less then 100% to fill free width after another object in VPD.
        //
        private float GetLengthInTenthsOfAMillimeter(VpdLength length, float maxLength)
        {
            // Millimeter values are multiplied by 10. Percent values are taken of maxLength (50%
            // of 1750 = 875). Any other unit takes the whole maxLength.
            if (length.Unit == VpdSizeUnit.MillimetersOrCharacters)
                return length.Value * 10;

            if (length.Unit == VpdSizeUnit.Percent)
                return length.Value / 100f * maxLength;

            return maxLength;
        }

        // Font can be duplicated if it has different size or different style.
        // Each font is created once for every combination of name, size and style.
        //
        private Font GetFont(VpdStyle style)
        {
            // Fonts are shared between controls and owned by this generator. Dispose releases
            // them, so the reports created here hold fonts that are freed along with it.
            FontContainer foundFont = m_fonts.FirstOrDefault(x => x.Name == style.FontName && x.Size == style.FontSize && x.Style == style.FontStyle);
            if (foundFont == null)
            {
                foundFont = new FontContainer(style.FontName, style.FontSize, style.FontStyle);
                m_fonts.Add(foundFont);
            }
            return foundFont.Font;
        }

        private static TextAlignment GetTextAlignment(VpdAlignment alignment)
        {
            if (alignment == VpdAlignment.Far)
                return TextAlignment.TopRight;

            if (alignment == VpdAlignment.Center)
                return TextAlignment.TopCenter;

            return TextAlignment.TopLeft;
        }

        private static ImageAlignment GetImageAlignment(VpdAlignment alignment)
        {
            if (alignment == VpdAlignment.Far)
                return ImageAlignment.TopRight;

            if (alignment == VpdAlignment.Center)
                return ImageAlignment.TopCenter;

            return ImageAlignment.TopLeft;
        }

        private static BorderSide GetBorder(VpdBorder border)
        {
            // Relies on VpdBorder having the same numeric flag values as BorderSide.
            return (BorderSide)border;
        }

        // Replaces the page placeholders in the label text when the label is printed on a page:
        // "{nb}{s}" becomes the current page number and "{nb}" the page count.
        //
        private void AddTextRefreshEvent(XRLabel label)
        {
            // Labels without "{nb}" get no handler.
            if (label.Text?.Contains("{nb}") != true)
                return;

            // The original template is captured, so each page starts again from the placeholders
            // and not from the previous page's text.
            string text = label.Text;
            // "{nb}{s}" must be replaced before "{nb}"; otherwise its "{nb}" part would become the
            // page count. Page numbers are 1-based.
            label.PrintOnPage += (s, e) => label.Text = text
                .Replace("{nb}{s}", (e.PageIndex + 1).ToString())
                .Replace("{nb}", e.PageCount.ToString());
        }

        /// <summary>
        /// Releases all resources used by current <see cref="VpdDocumentReportGenerator"/> instance.
        /// </summary>
        public void Dispose()
        {
            if (m_fonts != null)
            {
                foreach (FontContainer font in m_fonts)
                {
                    font.Dispose();
                }
                // Setting the list to null makes a second Dispose call do nothing.
                m_fonts = null;
            }
        }

        /// <summary>
        /// Report that calculates the summaries of table cells after the pages are built.
        /// Summaries are processed only when <see cref="SummaryProcessing"/> is enabled, because it needs an additional pass over all pages.
        /// </summary>
        private class XtraReportWithPostProcessing : XtraReport
        {
            /// <summary>
            /// Enables post-report generation processing of summaries.
            /// </summary>
            public bool SummaryProcessing { get; set; }

            /// <summary>
            /// Creates report pages.
            /// </summary>
            /// <param name="buildPagesInBackground">
            /// true to build pages in background; otherwise, false.
            /// </param>
            public override void CreateDocument(bool buildPagesInBackground)
            {
                if (!SummaryProcessing)
                {
                    base.CreateDocument(buildPagesInBackground);
                    return;
                }

                // Built synchronously, because all pages are read right after.
                base.CreateDocument(false);

                // First pass: for each brick, records the page where its visible part is tallest,
                // so a brick split across pages is counted once.
                Dictionary<VisualBrick, (int pageIndex, float height)> summaryElementHeightWithoutFloat = new Dictionary<VisualBrick, (int pageIndex, float height)>();
                foreach (Page page in Pages)
                {
                    NestedBrickIterator iterator = new NestedBrickIterator(page.InnerBricks);
                    while (iterator.MoveNext())
                    {
                        if (!(iterator.CurrentBrick is VisualBrick brick))
                            continue;

                        // Bricks with an empty clip rectangle are not visible and are ignored in
                        // both passes.
                        if (iterator.CurrentClipRectangle.IsEmpty)
                            continue;

                        RectangleF intersectRect = iterator.CurrentClipRectangle;
                        intersectRect.Intersect(iterator.CurrentBrickRectangle);

                        if (!summaryElementHeightWithoutFloat.TryGetValue(brick, out (int pageIndex, float height) calculatedBorder)
                            || intersectRect.Height > calculatedBorder.height)
                        {
                            summaryElementHeightWithoutFloat[brick] = (page.Index, intersectRect.Height);
                        }
                    }
                }

                List<SummaryInfo> summary = new List<SummaryInfo>();
                var brickWithOwnerVpdCellHasSummaryFormat = new List<Tuple<VisualBrick, int>>();
                var foundedRows = new HashSet<VpdTableRow>();
                foreach (Page page in Pages)
                {
                    NestedBrickIterator iterator = new NestedBrickIterator(page.InnerBricks);
                    while (iterator.MoveNext())
                    {
                        if (!(iterator.CurrentBrick is VisualBrick brick))
                            continue;

                        if (iterator.CurrentClipRectangle.IsEmpty)
                            continue;

                        // a brick split across pages is counted only on the page where its largest part is shown
                        if (summaryElementHeightWithoutFloat[brick].pageIndex != page.Index)
                            continue;

                        VpdDocumentReportGenerator.XRTableCellWithMinimalHeight ownerCell = brick.BrickOwner as VpdDocumentReportGenerator.XRTableCellWithMinimalHeight;

                        // Only cells of the generated tables take part in summaries
                        //
                        VpdTableCell cell = ownerCell?.VpdCell;
                        VpdTableRow row = ownerCell?.VpdRow;
                        if (cell == null || row == null)
                            continue;

                        if (ownerCell.VpdCell.HasSummaryFormat)
                            brickWithOwnerVpdCellHasSummaryFormat.Add(Tuple.Create(brick, page.Index));

                        // Row summary values are added once per row, even though the row has many
                        // cell bricks.
                        if (!foundedRows.Add(row))
                            continue;

                        foreach (VpdTableRowSummaryValue value in row.SummaryValues)
                        {
                            SummaryInfo summaryInfo = summary.FirstOrDefault(x => x.Name == value.SummaryName && x.PageIndex == page.Index);
                            if (summaryInfo == null)
                            {
                                summaryInfo = new SummaryInfo() { Name = value.SummaryName, PageIndex = page.Index };
                                summary.Add(summaryInfo);
                            }
                            // Totals are kept per summary name and per page.
                            summaryInfo.Total += value.SummaryValue;
                        }
                    }
                }

                foreach (Tuple<VisualBrick, int> tmp in brickWithOwnerVpdCellHasSummaryFormat)
                {
                    VisualBrick brick = tmp.Item1;
                    int pageIndex = tmp.Item2;
                    VpdDocumentReportGenerator.XRTableCellWithMinimalHeight ownerCell = (VpdDocumentReportGenerator.XRTableCellWithMinimalHeight)brick.BrickOwner;
                    // The cell text is replaced after the pages are built, so the final values are
                    // shown.
                    brick.Text = ownerCell.VpdCell.GetSummary((name, pageIndexShift) =>
                    {
                        // Without a page shift, the value is a running total up to and including
                        // this page. With a shift, it is that page's total alone, or null if that
                        // page has none.
                        if (pageIndexShift == null)
                            return summary.Where(x => x.Name == name && x.PageIndex <= pageIndex).Sum(x => x.Total);

                        return summary.FirstOrDefault(x => x.Name == name && x.PageIndex == pageIndex + pageIndexShift.Value)?.Total;
                    });
                }
            }
        }

        // Lays out the rows through the internal ArrangeRows method of XRTable,
        // skipping the layout while the table is disposed, loading, suspended or empty.
        //
        private class XRTableWithKnownWeights : XRTable
        {
            protected override void UpdateLayout()
            {
                // Reads private XRTable members by name; these must exist in the DevExpress build
                // in use, or the lookup returns null and this line throws.
                bool isLoading = (bool)typeof(XRTable).GetField("isLoading", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                bool isSuspended = (bool)typeof(XRTable).GetProperty("Suspended", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                if (IsDisposed || isLoading || isSuspended || Rows.Count == 0)
                    return;
                SuspendLayout();
                try
                {
                    typeof(XRTable).GetMethod("ArrangeRows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
                }
                finally
                {
                    ResumeLayout();
                }
            }
        }

        // HACK: reduces the brick height of tall cells by AdditionalCellHeight,
        // so that long text doesn't produce an extra page in preview.
        //
        private class XRTableCellWithMinimalHeight : XRTableCell
        {
            public VpdTableCell VpdCell { get; set; }
            public VpdTableRow VpdRow { get; set; }

            protected override float CalculateBrickHeight(VisualBrick brick)
            {
                float correctedCellHeight = base.CalculateBrickHeight(brick);
                // Only cells taller than 20 units (2 mm) are reduced. Example: 150 becomes 145.71.
                if (correctedCellHeight > 20.0f)
                    correctedCellHeight += AdditionalCellHeight;

                return correctedCellHeight;
            }
        }

        private class SummaryInfo
        {
            public string Name { get; set; }
            public int PageIndex { get; set; }
            public decimal Total { get; set; }
        }

        // Font object, that storage it's name, size and style.
        // In ReportBuilder Font is disposable object.
        //
        private class FontContainer : IDisposable
        {
            public Font Font { get; }
            public string Name { get; }
            public float Size { get; }
            public FontStyle Style { get; }

            public FontContainer(string familyName, float emSize, FontStyle style)
            {
                // A null family name falls back to Calibri, but Name stays null, so later lookups
                // with a null name still find this entry.
                Font = new Font(familyName ?? "Calibri", emSize, style);
                Name = familyName;
                Size = emSize;
                Style = style;
            }

            public void Dispose()
            {
                Font.Dispose();
            }
        }
    }
}
