// Plain stand-in for DevExpress v19.2 XtraPrinting exports (not served): writes the bricks of built
// pages plainly — PDF through PdfPig (text, borders, pictures), HTML with positioned boxes, RTF and
// text line by line, XLSX with one sheet row per text line, PNG through a plain GDI+ page painter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraReports.UI;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace DevExpress.XtraPrinting.Native
{
    /// <summary>Draws a page's bricks with GDI+: back colours, borders, text, pictures, bar code boxes, watermark.</summary>
    internal static class PagePainter
    {
        public static Bitmap ToBitmap(Page page, float targetDpi)
        {
            float k = targetDpi / page.Dpi;
            var bmp = new Bitmap(Math.Max(1, (int)Math.Ceiling(page.Size.Width * k)), Math.Max(1, (int)Math.Ceiling(page.Size.Height * k)));
            bmp.SetResolution(targetDpi, targetDpi);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.PageUnit = GraphicsUnit.Pixel;
                Paint(g, page, targetDpi);
            }
            return bmp;
        }

        /// <summary>Paints the page on <paramref name="g"/> whose current unit has <paramref name="targetDpi"/> units per inch.</summary>
        public static void Paint(Graphics g, Page page, float targetDpi)
        {
            float k = targetDpi / page.Dpi;
            var report = page.Report;
            bool watermark = report != null && report.DrawWatermark && !string.IsNullOrEmpty(report.Watermark.Text);
            if (watermark && report.Watermark.ShowBehind)
                PaintWatermark(g, page, k);
            var it = new NestedBrickIterator(page.InnerBricks);
            while (it.MoveNext())
                if (it.CurrentBrick is VisualBrick b)
                    PaintBrick(g, b, k);
            if (watermark && !report.Watermark.ShowBehind)
                PaintWatermark(g, page, k);
        }

        private static RectangleF Scale(RectangleF r, float k) => new RectangleF(r.X * k, r.Y * k, r.Width * k, r.Height * k);

        private static void PaintBrick(Graphics g, VisualBrick b, float k)
        {
            var rect = Scale(b.Rect, k);
            if (b.BackColor.A > 0)
                using (var brush = new SolidBrush(b.BackColor))
                    g.FillRectangle(brush, rect);
            if (b.Image != null)
            {
                var target = rect;
                if (b.Sizing == ImageSizeMode.ZoomImage || b.Sizing == ImageSizeMode.Squeeze)
                {
                    float ratio = Math.Min(rect.Width / Math.Max(1, b.Image.Width), rect.Height / Math.Max(1, b.Image.Height));
                    if (b.Sizing == ImageSizeMode.Squeeze)
                        ratio = Math.Min(ratio, 1f * k * 100f / 96f);
                    target = new RectangleF(rect.X, rect.Y, b.Image.Width * ratio, b.Image.Height * ratio);
                }
                g.DrawImage(b.Image, target);
            }
            // The library draws the encoded bars of a bar code brick, but this stub draws only a
            // thin black frame with the symbology name in small type, and the brick's text is
            // pushed to the bottom of its box.
            if (b.BarCodeName != null)
                using (var pen = new Pen(Color.Black))
                using (var font = new Font(FontFamily.GenericSansSerif, 6f))
                {
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                    g.DrawString(b.BarCodeName, font, Brushes.Black, rect);
                }
            if (!string.IsNullOrEmpty(b.Text) && b.Font != null)
            {
                var textRect = Scale(b.TextRect, k);
                using (var format = new StringFormat())
                {
                    // Only TopRight and TopCenter are mapped, unlike the library, which honours
                    // every alignment. Any other alignment, including the middle and bottom ones,
                    // is drawn at the left, and at the top unless the brick carries a bar code.
                    // The text is always black.
                    format.Alignment = b.Alignment == TextAlignment.TopRight ? StringAlignment.Far : b.Alignment == TextAlignment.TopCenter ? StringAlignment.Center : StringAlignment.Near;
                    if (b.BarCodeName != null)
                        format.LineAlignment = StringAlignment.Far;
                    g.DrawString(b.Text, b.Font, Brushes.Black, textRect, format);
                }
            }
            if (b.Sides != BorderSide.None && b.BorderWidth > 0)
                using (var pen = new Pen(Color.Black, Math.Max(1f, b.BorderWidth * k)))
                {
                    if ((b.Sides & BorderSide.Left) != 0) g.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
                    if ((b.Sides & BorderSide.Top) != 0) g.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
                    if ((b.Sides & BorderSide.Right) != 0) g.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                    if ((b.Sides & BorderSide.Bottom) != 0) g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                }
        }

        /// <summary>
        /// The library draws the watermark with its own font, colour and text direction. This stub
        /// ignores those and always centres horizontal gray 48 pt bold sans-serif text, taking only
        /// the transparency from the watermark.
        /// </summary>
        private static void PaintWatermark(Graphics g, Page page, float k)
        {
            var wm = page.Report.Watermark;
            int alpha = Math.Max(0, Math.Min(255, 255 - wm.TextTransparency));
            using (var brush = new SolidBrush(Color.FromArgb(alpha, Color.Gray)))
            using (var font = new Font(FontFamily.GenericSansSerif, 48f, FontStyle.Bold))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(wm.Text, font, brush, new RectangleF(0, 0, page.Size.Width * k, page.Size.Height * k), format);
        }
    }

    /// <summary>A text line of a page: the text boxes that share a top edge, left to right.</summary>
    internal static class PageText
    {
        /// <summary>An empty text box keeps its place: the boxes after it stay in their columns.</summary>
        public static List<List<VisualBrick>> Lines(Page page)
        {
            var bricks = new List<VisualBrick>();
            var it = new NestedBrickIterator(page.InnerBricks);
            while (it.MoveNext())
                if (it.CurrentBrick is VisualBrick b && b.Text != null)
                    bricks.Add(b);
            var lines = new List<List<VisualBrick>>();
            foreach (var b in bricks.OrderBy(b => b.Rect.Y).ThenBy(b => b.Rect.X))
            {
                var last = lines.LastOrDefault();
                if (last != null && Math.Abs(last[0].Rect.Y - b.Rect.Y) < 1f)
                    last.Add(b);
                else
                    lines.Add(new List<VisualBrick> { b });
            }
            foreach (var line in lines)
                line.Sort((a, c) => a.Rect.X.CompareTo(c.Rect.X));
            return lines;
        }

        public static IEnumerable<string> TextLines(Page page)
            => Lines(page).Select(l => string.Join("\t", l.Select(b => b.Text.Replace("\r\n", " ").Replace('\n', ' '))));
    }

    /// <summary>A page of a plain PDF: its size and what is put on it, in points from the top left corner.</summary>
    internal sealed class PlainPdfPage
    {
        public double Width, Height;
        public readonly List<(string Text, double X, double Y, double FontSize)> Texts = new List<(string, double, double, double)>();
        public readonly List<(double X1, double Y1, double X2, double Y2)> Lines = new List<(double, double, double, double)>();
        public readonly List<(byte[] Png, double X, double Y, double W, double H)> Images = new List<(byte[], double, double, double, double)>();
    }

    /// <summary>Writes plain PDF files through PdfPig.</summary>
    internal static class PlainPdf
    {
        private static readonly string[] FontFiles =
        {
            "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
            "/usr/share/fonts/TTF/DejaVuSans.ttf",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
        };

        public static void Write(IEnumerable<PlainPdfPage> pages, string path)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                // A TrueType font carries the non-Latin-1 characters of the text; without one the
                // standard Helvetica is used and characters outside its encoding become '?'.
                PdfDocumentBuilder.AddedFont font = null;
                bool trueType = false;
                foreach (var file in FontFiles)
                {
                    try
                    {
                        if (!File.Exists(file))
                            continue;
                        font = builder.AddTrueTypeFont(File.ReadAllBytes(file));
                        trueType = true;
                        break;
                    }
                    catch { font = null; }
                }
                if (font == null)
                    font = builder.AddStandard14Font(Standard14Font.Helvetica);

                foreach (var p in pages)
                {
                    var page = builder.AddPage(p.Width, p.Height);
                    foreach (var img in p.Images)
                    {
                        try { page.AddPng(img.Png, new PdfRectangle(img.X, p.Height - img.Y - img.H, img.X + img.W, p.Height - img.Y)); }
                        catch { }
                    }
                    foreach (var l in p.Lines)
                        page.DrawLine(new PdfPoint(l.X1, p.Height - l.Y1), new PdfPoint(l.X2, p.Height - l.Y2), 0.5);
                    foreach (var t in p.Texts)
                    {
                        var lines = (t.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (lines[i].Length == 0)
                                continue;
                            var position = new PdfPoint(t.X, p.Height - t.Y - t.FontSize * (i + 1) * 1.15);
                            try { page.AddText(trueType ? lines[i] : Latin(lines[i]), t.FontSize, position, font); }
                            catch { page.AddText(Ascii(lines[i]), t.FontSize, position, font); }
                        }
                    }
                }
                File.WriteAllBytes(path, builder.Build());
            }
        }

        private static string Latin(string s) => new string(s.Select(c => c >= 32 && c < 127 || c >= 160 && c < 256 ? c : c == '\t' ? ' ' : '?').ToArray());
        private static string Ascii(string s) => new string(s.Select(c => c >= 32 && c < 127 ? c : '?').ToArray());
    }

    /// <summary>The exports of a built report.</summary>
    internal static class PlainExport
    {
        /// <summary>
        /// Unlike the library's PDF export, back colours and bar codes are not drawn. A bar code
        /// brick becomes its symbology name in brackets before its text. Text is placed at its
        /// box's left edge in one shared font whatever its alignment or font family. The watermark
        /// is fixed 36 pt text placed at a quarter of the width and half the height.
        /// </summary>
        public static void ToPdf(XtraReport report, string path)
        {
            var pages = new List<PlainPdfPage>();
            foreach (var page in report.Pages)
            {
                double k = 72.0 / page.Dpi;
                var pp = new PlainPdfPage { Width = page.Size.Width * k, Height = page.Size.Height * k };
                var it = new NestedBrickIterator(page.InnerBricks);
                while (it.MoveNext())
                {
                    if (!(it.CurrentBrick is VisualBrick b))
                        continue;
                    var r = b.Rect;
                    if (b.Image != null)
                    {
                        using (var ms = new MemoryStream())
                        {
                            b.Image.Save(ms, ImageFormat.Png);
                            float ratio = Math.Min(r.Width / Math.Max(1, b.Image.Width), r.Height / Math.Max(1, b.Image.Height));
                            var w = b.Sizing == ImageSizeMode.ZoomImage || b.Sizing == ImageSizeMode.Squeeze ? b.Image.Width * ratio : r.Width;
                            var h = b.Sizing == ImageSizeMode.ZoomImage || b.Sizing == ImageSizeMode.Squeeze ? b.Image.Height * ratio : r.Height;
                            pp.Images.Add((ms.ToArray(), r.X * k, r.Y * k, w * k, h * k));
                        }
                    }
                    if ((b.Sides & BorderSide.Left) != 0) pp.Lines.Add((r.Left * k, r.Top * k, r.Left * k, r.Bottom * k));
                    if ((b.Sides & BorderSide.Top) != 0) pp.Lines.Add((r.Left * k, r.Top * k, r.Right * k, r.Top * k));
                    if ((b.Sides & BorderSide.Right) != 0) pp.Lines.Add((r.Right * k, r.Top * k, r.Right * k, r.Bottom * k));
                    if ((b.Sides & BorderSide.Bottom) != 0) pp.Lines.Add((r.Left * k, r.Bottom * k, r.Right * k, r.Bottom * k));
                    string text = b.BarCodeName != null ? "[" + b.BarCodeName + "] " + b.Text : b.Text;
                    if (!string.IsNullOrEmpty(text))
                        pp.Texts.Add((text, b.TextRect.X * k, b.TextRect.Y * k, b.Font?.SizeInPoints ?? 9));
                }
                if (report.DrawWatermark && !string.IsNullOrEmpty(report.Watermark.Text))
                    pp.Texts.Add((report.Watermark.Text, pp.Width / 4, pp.Height / 2, 36));
                pages.Add(pp);
            }
            PlainPdf.Write(pages, path);
        }

        public static void ToText(XtraReport report, string path)
        {
            var sb = new StringBuilder();
            foreach (var page in report.Pages)
                foreach (var line in PageText.TextLines(page))
                    sb.AppendLine(line);
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Unlike the library's HTML export, only text bricks are written: borders, back colours,
        /// pictures, bar codes and the watermark are left out, and each page is a grey-framed box.
        /// </summary>
        public static void ToHtml(XtraReport report, string path)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Report</title></head><body>\n");
            foreach (var page in report.Pages)
            {
                double k = 96.0 / page.Dpi;
                sb.AppendFormat("<div style=\"position:relative;width:{0:0}px;height:{1:0}px;border:1px solid #ccc;margin:8px\">\n", page.Size.Width * k, page.Size.Height * k);
                var it = new NestedBrickIterator(page.InnerBricks);
                while (it.MoveNext())
                {
                    if (!(it.CurrentBrick is VisualBrick b) || string.IsNullOrEmpty(b.Text))
                        continue;
                    var r = b.Rect;
                    string align = b.Alignment == TextAlignment.TopRight ? "right" : b.Alignment == TextAlignment.TopCenter ? "center" : "left";
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                        "<div style=\"position:absolute;left:{0:0}px;top:{1:0}px;width:{2:0}px;min-height:{3:0}px;font-family:'{4}';font-size:{5}pt;text-align:{6};white-space:pre-wrap\">{7}</div>\n",
                        r.X * k, r.Y * k, r.Width * k, r.Height * k, b.Font?.Name ?? "Arial", b.Font?.SizeInPoints ?? 9, align, WebUtility.HtmlEncode(b.Text));
                }
                sb.Append("</div>\n");
            }
            sb.Append("</body></html>\n");
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Unlike the library's RTF export, layout, fonts and pictures are lost: each text line
        /// becomes one Arial 10 pt paragraph with its boxes split by tabs.
        /// </summary>
        public static void ToRtf(XtraReport report, string path)
        {
            var pages = report.Pages.Select(p => PageText.TextLines(p).ToList()).ToList();
            File.WriteAllText(path, TextConvert.LinesToRtf(pages), Encoding.ASCII);
        }

        public static void ToXlsx(XtraReport report, string path)
        {
            var rows = report.Pages.SelectMany(p => PageText.Lines(p)).Select(l => l.Select(b => b.Text).ToList()).ToList();
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int r = 0; r < rows.Count; r++)
            {
                sheet.AppendFormat("<row r=\"{0}\">", r + 1);
                for (int c = 0; c < rows[r].Count; c++)
                    sheet.AppendFormat("<c r=\"{0}{1}\" t=\"inlineStr\"><is><t xml:space=\"preserve\">{2}</t></is></c>", Column(c), r + 1, System.Security.SecurityElement.Escape(XmlSafe(rows[r][c])));
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");
            if (File.Exists(path))
                File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                void Add(string name, string content)
                {
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                        w.Write(content);
                }
                Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add("xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Add("xl/worksheets/sheet1.xml", sheet.ToString());
            }
        }

        public static void ToPng(XtraReport report, string path)
        {
            // All pages one below the other in a single picture, at 96 dpi.
            var bitmaps = report.Pages.Select(p => PagePainter.ToBitmap(p, 96f)).ToList();
            try
            {
                int width = Math.Max(1, bitmaps.Select(b => b.Width).DefaultIfEmpty(1).Max());
                int height = Math.Max(1, bitmaps.Sum(b => b.Height));
                using (var all = new Bitmap(width, height))
                {
                    using (var g = Graphics.FromImage(all))
                    {
                        g.Clear(Color.White);
                        int y = 0;
                        foreach (var b in bitmaps)
                        {
                            g.DrawImageUnscaled(b, 0, y);
                            y += b.Height;
                        }
                    }
                    all.Save(path, ImageFormat.Png);
                }
            }
            finally
            {
                foreach (var b in bitmaps)
                    b.Dispose();
            }
        }

        private static string Column(int index)
        {
            string s = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
                s = (char)('A' + (index - 1) % 26) + s;
            return s;
        }

        private static string XmlSafe(string s) => new string(s.Where(c => c == '\t' || c == '\n' || c == '\r' || c >= ' ').ToArray());
    }

    /// <summary>Plain text out of RTF and HTML, and RTF out of plain text.</summary>
    internal static class TextConvert
    {
        public static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html ?? string.Empty;
            var s = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<\s*br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</\s*(p|div|tr|li|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", string.Empty);
            s = WebUtility.HtmlDecode(s);
            return Regex.Replace(s.Replace("\r", string.Empty), @"\n{3,}", "\n\n").Trim('\n');
        }

        /// <summary>Text of an RTF document: groups of destinations are skipped, \par and \line break lines.</summary>
        public static string RtfToText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
                return rtf ?? string.Empty;
            var sb = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            int ucSkip = 1, pendingSkip = 0;
            var ansi = Encoding.GetEncoding(1252);
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { skip.Push(skipping); continue; }
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    if (pendingSkip > 0) { pendingSkip--; continue; }
                    if (!skipping) sb.Append(c);
                    continue;
                }
                if (++i >= rtf.Length) break;
                c = rtf[i];
                if (c == '\\' || c == '{' || c == '}') { if (!skipping) sb.Append(c); continue; }
                if (c == '*') { skipping = true; continue; }
                if (c == '\'')
                {
                    if (i + 2 < rtf.Length && int.TryParse(rtf.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out int code))
                    {
                        if (pendingSkip > 0) pendingSkip--;
                        else if (!skipping) sb.Append(ansi.GetString(new[] { (byte)code }));
                    }
                    i += 2;
                    continue;
                }
                if (c == '~') { if (!skipping) sb.Append('\u00a0'); continue; }
                if (!char.IsLetter(c)) continue;
                int start = i;
                while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                string word = rtf.Substring(start, i - start);
                int numStart = i;
                if (i < rtf.Length && rtf[i] == '-') i++;
                while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                string num = rtf.Substring(numStart, i - numStart);
                if (i < rtf.Length && rtf[i] != ' ') i--;
                switch (word)
                {
                    case "par": case "line": case "row": if (!skipping) sb.Append('\n'); break;
                    case "tab": case "cell": if (!skipping) sb.Append('\t'); break;
                    case "uc": int.TryParse(num, out ucSkip); break;
                    case "u":
                        if (int.TryParse(num, out int u) && !skipping) sb.Append((char)(u < 0 ? u + 65536 : u));
                        pendingSkip = ucSkip;
                        break;
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "header": case "footer": case "listtable": case "listoverridetable":
                        skipping = true; break;
                }
            }
            return sb.ToString().TrimEnd('\n');
        }

        /// <summary>An RTF document of the pages' lines, one paragraph a line and a page break between pages.</summary>
        public static string LinesToRtf(IList<List<string>> pages)
        {
            var sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\f0\\fs20\n");
            for (int p = 0; p < pages.Count; p++)
            {
                if (p > 0)
                    sb.Append("\\page\n");
                foreach (var line in pages[p])
                    sb.Append(Escape(line)).Append("\\par\n");
            }
            sb.Append('}');
            return sb.ToString();
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\t') sb.Append("\\tab ");
                else if (c == '\n') sb.Append("\\line ");
                else if (c == '\r') { }
                else if (c > 127) sb.Append("\\u").Append((int)(short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
