// Plain stand-in for DevExpress v19.2 XtraReports (not served): the simple flow layout that turns a
// report's bands into pages of bricks. Margin bands and the page header/footer repeat on every page;
// report/group headers, detail and footers flow down the page, table rows break to the next page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    internal sealed class ReportLayout
    {
        private const float Eps = 0.01f;
        private readonly XtraReport m_report;
        private readonly float m_dpi;
        private readonly List<(VisualBrick Brick, XRControl Owner, Page Page)> m_printOnPage = new List<(VisualBrick, XRControl, Page)>();
        private PageList m_pages;
        private Page m_page;
        private float m_y, m_contentTop, m_contentBottom, m_left;
        private Band m_topMargin, m_bottomMargin, m_pageHeader, m_pageFooter;

        public ReportLayout(XtraReport report)
        {
            m_report = report;
            m_dpi = report.ReportDpi;
        }

        public void Build(PageList pages)
        {
            m_pages = pages;
            m_topMargin = m_report.Bands.OfType<TopMarginBand>().FirstOrDefault();
            m_bottomMargin = m_report.Bands.OfType<BottomMarginBand>().FirstOrDefault();
            m_pageHeader = m_report.Bands.OfType<PageHeaderBand>().FirstOrDefault();
            m_pageFooter = m_report.Bands.OfType<PageFooterBand>().FirstOrDefault();
            m_left = m_report.Margins.Left;

            NewPage();
            var order = new[] { typeof(ReportHeaderBand), typeof(GroupHeaderBand), typeof(DetailBand), typeof(GroupFooterBand), typeof(ReportFooterBand) };
            // Each band is placed once, in this fixed kind order, and the report's DataSource is
            // never read here, unlike XtraReports, which prints the detail band once for each data
            // row and repeats group bands for each group.
            foreach (var kind in order)
                foreach (var band in m_report.Bands.Where(b => b.GetType() == kind || b.GetType().IsSubclassOf(kind)).ToList())
                    PlaceBand(band);

            // Page numbers are known only now: each control with a PrintOnPage handler updates its
            // text, which its brick on that page then shows.
            foreach (var (brick, owner, page) in m_printOnPage)
            {
                owner.OnPrintOnPage(page.Index, m_pages.Count);
                brick.Text = owner.Text;
            }
        }

        private void NewPage()
        {
            var size = m_report.PageSize;
            m_page = new Page(size, m_dpi, m_report);
            m_pages.Add(m_page);
            var margins = m_report.Margins;
            float topHeight = Math.Max(margins.Top, m_topMargin?.HeightF ?? 0);
            float bottomHeight = Math.Max(margins.Bottom, m_bottomMargin?.HeightF ?? 0);
            if (m_topMargin != null)
                PlaceStatic(m_topMargin, 0);
            if (m_bottomMargin != null)
                PlaceStatic(m_bottomMargin, size.Height - bottomHeight);
            m_contentBottom = size.Height - bottomHeight - (m_pageFooter?.HeightF ?? 0);
            if (m_pageFooter != null)
                PlaceStatic(m_pageFooter, m_contentBottom);
            m_y = topHeight;
            if (m_pageHeader != null)
                m_y += PlaceStatic(m_pageHeader, m_y);
            m_contentTop = m_y;
        }

        private float PlaceStatic(Band band, float y)
        {
            band.OnBeforePrint();
            float height = band.HeightF;
            foreach (var control in band.Controls)
            {
                var bricks = new List<Brick>();
                float h = BuildBricks(control, m_left + control.LocationF.X, y + control.LocationF.Y, bricks);
                Commit(bricks);
                height = Math.Max(height, control.LocationF.Y + h);
            }
            return height;
        }

        private void PlaceBand(Band band)
        {
            float pageSpace = m_contentBottom - m_contentTop;
            if (band.KeepTogether && m_y + band.HeightF > m_contentBottom + Eps && m_y > m_contentTop + Eps && band.HeightF <= pageSpace)
                NewPage();
            band.OnBeforePrint();
            float baseY = m_y, shift = 0, bottom = m_y;
            foreach (var control in band.Controls.OrderBy(c => c.LocationF.Y).ToList())
            {
                float x = m_left + control.LocationF.X;
                if (control.KeepTogether)
                {
                    float top = baseY + shift + control.LocationF.Y;
                    if (top + control.HeightF > m_contentBottom + Eps && top > m_contentTop + Eps && control.HeightF <= pageSpace)
                    {
                        NewPage();
                        shift += m_contentTop - top;
                    }
                }
                if (control is XRTable table)
                {
                    table.OnBeforePrint();
                    float rowY = control.LocationF.Y;
                    foreach (var row in table.Rows)
                    {
                        float y = baseY + shift + rowY;
                        // The row's position is its offset from the top of the page's content,
                        // so handlers can tell how much of the page is left below it.
                        row.LocationF = new PointF(row.LocationF.X, y - m_contentTop);
                        var bricks = new List<Brick>();
                        float h = BuildRow(row, x, y, bricks);
                        y = BreakIfNeeded(bricks, y, h, ref shift);
                        Commit(bricks);
                        rowY += h;
                        bottom = Math.Max(bottom, y + h);
                    }
                }
                else
                {
                    float y = baseY + shift + control.LocationF.Y;
                    var bricks = new List<Brick>();
                    float h = BuildBricks(control, x, y, bricks);
                    y = BreakIfNeeded(bricks, y, h, ref shift);
                    Commit(bricks);
                    bottom = Math.Max(bottom, y + h);
                }
            }
            m_y = Math.Max(bottom, baseY + shift + band.HeightF);
        }

        private float BreakIfNeeded(List<Brick> bricks, float y, float height, ref float shift)
        {
            if (y + height <= m_contentBottom + Eps || y <= m_contentTop + Eps)
                return y;
            NewPage();
            float dy = m_contentTop - y;
            foreach (var b in bricks)
                Offset(b, dy);
            shift += dy;
            return m_contentTop;
        }

        private static void Offset(Brick brick, float dy)
        {
            var r = brick.Rect; r.Offset(0, dy); brick.Rect = r;
            if (brick is VisualBrick vb)
            {
                var t = vb.TextRect; t.Offset(0, dy); vb.TextRect = t;
            }
            foreach (var inner in brick.InnerBricks)
                Offset(inner, dy);
        }

        private void Commit(List<Brick> bricks)
        {
            foreach (var b in bricks)
            {
                m_page.InnerBricks.Add(b);
                Register(b);
            }
        }

        private void Register(Brick brick)
        {
            if (brick is VisualBrick vb && vb.BrickOwner != null && vb.BrickOwner.HasPrintOnPage)
                m_printOnPage.Add((vb, vb.BrickOwner, m_page));
            foreach (var inner in brick.InnerBricks)
                Register(inner);
        }

        /// <summary>Bricks of one control at an absolute page position; returns its height.</summary>
        private float BuildBricks(XRControl control, float x, float y, IList<Brick> target)
        {
            if (control is XRTable table)
            {
                table.OnBeforePrint();
                float h = 0;
                foreach (var row in table.Rows)
                    h += BuildRow(row, x, y + h, target);
                return Math.Max(h, 0);
            }
            var brick = MakeBrick(control, x, y);
            target.Add(brick);
            return brick.Rect.Height;
        }

        private float BuildRow(XRTableRow row, float x, float y, IList<Brick> target)
        {
            row.OnBeforePrint();
            var cells = new List<(XRTableCell Cell, VisualBrick Brick)>();
            float cx = x;
            foreach (var cell in row.Cells)
            {
                var brick = MakeBrick(cell, cx, y);
                cells.Add((cell, brick));
                cx += cell.WidthF;
            }
            float height = cells.Count == 0 ? row.HeightF : cells.Max(c => c.Cell.GetBrickHeight(c.Brick));
            foreach (var (_, brick) in cells)
            {
                var r = brick.Rect;
                brick.Rect = new RectangleF(r.X, r.Y, r.Width, height);
                target.Add(brick);
            }
            return height;
        }

        private VisualBrick MakeBrick(XRControl control, float x, float y)
        {
            control.OnBeforePrint();
            var brick = new VisualBrick
            {
                BrickOwner = control,
                Font = control.Font,
                BackColor = control.BackColor,
                Sides = control.Borders,
                BorderWidth = control.BorderWidth,
                Alignment = control.TextAlignment,
            };
            float width = control.WidthF;
            float height = control.HeightF;
            if (control is XRTableCell cell && cell.Row != null)
                height = Math.Max(height, cell.Row.HeightF);
            var pad = control.Padding;
            float pl = pad.ToUnits(pad.Left, m_dpi), pr = pad.ToUnits(pad.Right, m_dpi), pt = pad.ToUnits(pad.Top, m_dpi), pb = pad.ToUnits(pad.Bottom, m_dpi);

            switch (control)
            {
                case XRBarCode barCode:
                    brick.Text = barCode.ShowText ? barCode.Text : string.Empty;
                    brick.BarCodeName = barCode.Symbology?.SymbologyCode.ToString() ?? "BarCode";
                    break;
                case XRPictureBox picture:
                    brick.Image = picture.Image;
                    brick.Sizing = picture.Sizing;
                    break;
                case XRLabel _:
                case XRRichText _:
                    brick.Text = control.Text ?? string.Empty;
                    float measured = (brick.Text.Length == 0 ? 0 : MeasureHeight(brick.Text, brick.Font, width - pl - pr)) + pt + pb;
                    if (control.CanGrow && measured > height)
                        height = measured;
                    if (control.CanShrink && measured < height)
                        height = measured;
                    break;
            }

            foreach (var child in control.Controls)
            {
                float childHeight = BuildBricks(child, x + child.LocationF.X, y + child.LocationF.Y, brick.InnerBricks);
                height = Math.Max(height, child.LocationF.Y + childHeight);
            }

            brick.Rect = new RectangleF(x, y, width, height);
            brick.TextRect = new RectangleF(x + pl, y + pt, Math.Max(0, width - pl - pr), Math.Max(0, height - pt - pb));
            return brick;
        }

        private float MeasureHeight(string text, Font font, float widthUnits)
        {
            float px = Math.Max(1, widthUnits * 96f / m_dpi);
            var size = BrickGraphics.MeasureString(text, font, (int)px, StringFormat.GenericDefault, GraphicsUnit.Pixel);
            return size.Height * m_dpi / 96f;
        }
    }
}
