// Plain stand-in for DevExpress v19.2 XtraReports (not served): report layouts saved and loaded as
// this stand-in's own XML (report settings, bands, controls with their look, table rows and cells,
// rich text, bar codes, pictures). Layouts of the real product are not read.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;

namespace DevExpress.XtraReports.UI
{
    internal static class LayoutXml
    {
        private const string RootName = "PlainReportLayout";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Save(XtraReport report, string fileName)
        {
            // Of the watermark only its text is written, while the library's Watermark also has a
            // font, colours, an image and a text direction, which its own layouts keep.
            var root = new XElement(RootName,
                new XAttribute("ReportUnit", report.ReportUnit),
                new XAttribute("PaperKind", report.PaperKind),
                new XAttribute("Landscape", report.Landscape),
                new XAttribute("Margins", string.Join(",", report.Margins.Left, report.Margins.Right, report.Margins.Top, report.Margins.Bottom)),
                new XAttribute("DrawWatermark", report.DrawWatermark),
                new XAttribute("WatermarkText", report.Watermark.Text ?? string.Empty));
            if (report.HasOwnFont)
                root.Add(new XAttribute("Font", FontText(report.Font)));
            foreach (var band in report.Bands)
                root.Add(SaveControl(band));
            root.Save(fileName);
        }

        public static void Load(XtraReport report, string fileName)
        {
            XElement root;
            try { root = XElement.Load(fileName); }
            catch (Exception ex) { throw new InvalidDataException("The file is not a report layout of this stand-in: " + fileName, ex); }
            if (root.Name != RootName)
                throw new InvalidDataException("The file is not a report layout of this stand-in: " + fileName);

            report.Bands.Clear();
            report.ReportUnit = Enum((string)root.Attribute("ReportUnit"), ReportUnit.HundredthsOfAnInch);
            report.PaperKind = Enum((string)root.Attribute("PaperKind"), PaperKind.Letter);
            report.Landscape = (bool?)root.Attribute("Landscape") ?? false;
            var m = ((string)root.Attribute("Margins") ?? "100,100,100,100").Split(',').Select(int.Parse).ToArray();
            report.Margins = new Margins(m[0], m[1], m[2], m[3]);
            report.DrawWatermark = (bool?)root.Attribute("DrawWatermark") ?? false;
            report.Watermark.Text = (string)root.Attribute("WatermarkText");
            if (root.Attribute("Font") != null)
                report.Font = ParseFont((string)root.Attribute("Font"));
            foreach (var e in root.Elements())
                if (LoadControl(e) is Band band)
                    report.Bands.Add(band);
        }

        private static XElement SaveControl(XRControl c)
        {
            var e = new XElement(KnownType(c).Name,
                new XAttribute("Name", c.Name ?? string.Empty),
                new XAttribute("Location", string.Format(Inv, "{0},{1}", c.LocationF.X, c.LocationF.Y)),
                new XAttribute("Size", string.Format(Inv, "{0},{1}", c.WidthF, c.HeightF)),
                new XAttribute("BackColor", c.BackColor.ToArgb()),
                new XAttribute("Borders", c.Borders),
                new XAttribute("BorderWidth", c.BorderWidth.ToString(Inv)),
                new XAttribute("TextAlignment", c.TextAlignment),
                new XAttribute("KeepTogether", c.KeepTogether),
                new XAttribute("CanGrow", c.CanGrow),
                new XAttribute("CanShrink", c.CanShrink),
                new XAttribute("Padding", string.Format(Inv, "{0},{1},{2},{3},{4}", c.Padding.Left, c.Padding.Right, c.Padding.Top, c.Padding.Bottom, c.Padding.Dpi)));
            if (c.Text != null)
                e.Add(new XElement("Text", c.Text));
            if (c.HasOwnFont)
                e.Add(new XAttribute("Font", FontText(c.Font)));
            switch (c)
            {
                case XRLabel label: e.Add(new XAttribute("Multiline", label.Multiline)); break;
                case XRRichText rich when rich.Html != null: e.Add(new XElement("Html", rich.Html)); break;
                case XRBarCode bc:
                    // Only the symbology's type name is written, and loading builds a new
                    // generator of that type, whereas the library's layouts also keep the
                    // generator's settings.
                    e.Add(new XAttribute("Symbology", bc.Symbology?.GetType().Name ?? string.Empty), new XAttribute("ShowText", bc.ShowText),
                        new XAttribute("Orientation", bc.BarCodeOrientation), new XAttribute("AutoModule", bc.AutoModule));
                    break;
                case XRPictureBox pic:
                    e.Add(new XAttribute("Sizing", pic.Sizing), new XAttribute("ImageAlignment", pic.ImageAlignment));
                    if (pic.Image != null)
                        using (var ms = new MemoryStream())
                        {
                            pic.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            e.Add(new XElement("Image", Convert.ToBase64String(ms.ToArray())));
                        }
                    break;
                case XRTable table:
                    foreach (var row in table.Rows)
                        e.Add(SaveControl(row));
                    break;
                case XRTableRow row:
                    foreach (var cell in row.Cells)
                        e.Add(SaveControl(cell));
                    break;
            }
            foreach (var child in c.Controls)
                e.Add(SaveControl(child));
            return e;
        }

        private static XRControl LoadControl(XElement e)
        {
            var type = typeof(XRControl).Assembly.GetTypes().FirstOrDefault(t => t.Name == e.Name.LocalName && typeof(XRControl).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic);
            if (type == null)
                return null;
            var c = (XRControl)Activator.CreateInstance(type);
            c.Name = (string)e.Attribute("Name");
            var loc = Floats((string)e.Attribute("Location"));
            var size = Floats((string)e.Attribute("Size"));
            c.LocationF = new PointF(loc[0], loc[1]);
            c.SizeF = new SizeF(size[0], size[1]);
            c.BackColor = Color.FromArgb((int?)e.Attribute("BackColor") ?? 0);
            c.Borders = Enum((string)e.Attribute("Borders"), BorderSide.None);
            c.BorderWidth = float.Parse((string)e.Attribute("BorderWidth") ?? "1", Inv);
            c.TextAlignment = Enum((string)e.Attribute("TextAlignment"), TextAlignment.TopLeft);
            c.KeepTogether = (bool?)e.Attribute("KeepTogether") ?? false;
            c.CanGrow = (bool?)e.Attribute("CanGrow") ?? c.CanGrow;
            c.CanShrink = (bool?)e.Attribute("CanShrink") ?? false;
            var pad = Floats((string)e.Attribute("Padding") ?? "0,0,0,0,0");
            if (pad[4] > 0)
                c.Padding = new PaddingInfo((int)pad[0], (int)pad[1], (int)pad[2], (int)pad[3], UnitOf(pad[4]));
            if (e.Element("Text") != null)
                c.Text = (string)e.Element("Text");
            if (e.Attribute("Font") != null)
                c.Font = ParseFont((string)e.Attribute("Font"));
            switch (c)
            {
                case XRLabel label: label.Multiline = (bool?)e.Attribute("Multiline") ?? false; break;
                case XRRichText rich when e.Element("Html") != null: rich.Html = (string)e.Element("Html"); break;
                case XRBarCode bc:
                    var gen = typeof(BarCodeGeneratorBase).Assembly.GetTypes().FirstOrDefault(t => t.Name == (string)e.Attribute("Symbology") && typeof(BarCodeGeneratorBase).IsAssignableFrom(t) && !t.IsAbstract);
                    if (gen != null)
                        bc.Symbology = (BarCodeGeneratorBase)Activator.CreateInstance(gen);
                    bc.ShowText = (bool?)e.Attribute("ShowText") ?? true;
                    bc.BarCodeOrientation = Enum((string)e.Attribute("Orientation"), BarCodeOrientation.Normal);
                    bc.AutoModule = (bool?)e.Attribute("AutoModule") ?? false;
                    break;
                case XRPictureBox pic:
                    pic.Sizing = Enum((string)e.Attribute("Sizing"), ImageSizeMode.Normal);
                    pic.ImageAlignment = Enum((string)e.Attribute("ImageAlignment"), ImageAlignment.TopLeft);
                    if (e.Element("Image") != null)
                        pic.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)e.Element("Image"))));
                    break;
            }
            foreach (var child in e.Elements())
            {
                var cc = LoadControl(child);
                if (cc == null)
                    continue;
                if (c is XRTable table && cc is XRTableRow row)
                    table.Rows.Add(row);
                else if (c is XRTableRow r && cc is XRTableCell cell)
                    r.Cells.Add(cell);
                else
                    c.Controls.Add(cc);
            }
            // Sizes are restored after the rows and cells, so a table keeps its saved geometry.
            c.SizeF = new SizeF(size[0], size[1]);
            return c;
        }

        private static Type KnownType(XRControl c)
        {
            var t = c.GetType();
            while (!t.IsPublic || t.Assembly != typeof(XRControl).Assembly)
                t = t.BaseType;
            return t;
        }

        private static GraphicsUnit UnitOf(float dpi)
            => dpi == 300f ? GraphicsUnit.Document : dpi == 1f ? GraphicsUnit.Inch : dpi == 25.4f ? GraphicsUnit.Millimeter : dpi == 72f ? GraphicsUnit.Point : GraphicsUnit.Pixel;

        private static float[] Floats(string s) => s.Split(',').Select(x => float.Parse(x, Inv)).ToArray();

        private static T Enum<T>(string s, T fallback) where T : struct
            => s != null && System.Enum.TryParse(s, out T v) ? v : fallback;

        private static string FontText(Font f) => string.Format(Inv, "{0}|{1}|{2}", f.Name, f.Size, (int)f.Style);

        private static Font ParseFont(string s)
        {
            var p = s.Split('|');
            return new Font(p[0], float.Parse(p[1], Inv), (FontStyle)int.Parse(p[2], Inv));
        }
    }
}
