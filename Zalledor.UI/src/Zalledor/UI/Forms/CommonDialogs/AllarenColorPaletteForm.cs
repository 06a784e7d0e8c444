using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// The diagnostics viewer of the program's colour palette: each colour AllarenColors defines
    /// (its static properties, read by reflection) as a swatch with its name, its RGB value and
    /// the UIColors member of the same value it stands for, if any.
    /// </summary>
    public class AllarenColorPaletteForm : ZalledorForm
    {
        private const int SwatchWidth = 40;
        private const int SwatchHeight = 16;

        private readonly ImageList m_swatches = new ImageList { ImageSize = new Size(SwatchWidth, SwatchHeight), ColorDepth = ColorDepth.Depth32Bit };

        public AllarenColorPaletteForm()
        {
            Text = "Color Palette";
            Width = 560;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;

            var list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                SmallImageList = m_swatches
            };
            list.Columns.Add("Name", 180);
            list.Columns.Add("RGB", 180);
            list.Columns.Add("UIColors", 150);
            Controls.Add(list);

            foreach (var property in ColorProperties(typeof(AllarenColors)))
            {
                var color = (UIColor)property.GetValue(null, null);
                var resolved = Resolve(color);
                m_swatches.Images.Add(CreateSwatch(resolved));

                var item = new ListViewItem(property.Name, m_swatches.Images.Count - 1);
                item.SubItems.Add(DescribeRgb(color, resolved));
                item.SubItems.Add(string.Join(", ", ReferredNames(color)));
                list.Items.Add(item);
            }
        }

        /// <summary>
        /// The public static UIColor properties of the type, in declaration order.
        /// </summary>
        internal static IEnumerable<PropertyInfo> ColorProperties(System.Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(x => x.PropertyType == typeof(UIColor) && x.GetIndexParameters().Length == 0)
                .OrderBy(x => x.MetadataToken);

        /// <summary>
        /// The UIColors members that give the same colour (e.g. AllarenColors.Red is UIColors.Red).
        /// </summary>
        internal static IEnumerable<string> ReferredNames(UIColor color)
        {
            if (color.IsDefault)
                return Enumerable.Empty<string>();

            return ColorProperties(typeof(UIColors))
                .Where(x => ((UIColor)x.GetValue(null, null)).Equals(color))
                .Select(x => "UIColors." + x.Name);
        }

        /// <summary>
        /// A style colour ("@primary") is resolved by the current theme; null when it cannot be.
        /// </summary>
        private static Color? Resolve(UIColor color)
        {
            if (color.IsNamed)
                color = AllarenUIManager.Platform?.StyleManager.ResolveColor(color) ?? UIColor.Default;

            return color.IsDefault ? (Color?)null : Color.FromArgb(color.ToArgb());
        }

        private static string DescribeRgb(UIColor color, Color? resolved)
        {
            var prefix = color.IsNamed ? color.Name + " = " : string.Empty;
            if (resolved == null)
                return prefix + "(none)";

            var c = resolved.Value;
            var text = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}  #{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
            if (c.A != 255)
                text += string.Format(CultureInfo.InvariantCulture, "  alpha {0}", c.A);
            return prefix + text;
        }

        /// <summary>
        /// A filled box with a frame; a colour that cannot be resolved is drawn crossed out.
        /// </summary>
        private static Bitmap CreateSwatch(Color? color)
        {
            var bitmap = new Bitmap(SwatchWidth, SwatchHeight);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Transparent);
                var box = new Rectangle(1, 1, SwatchWidth - 3, SwatchHeight - 3);
                if (color != null)
                {
                    using (var brush = new SolidBrush(color.Value))
                        g.FillRectangle(brush, box);
                }
                else
                {
                    g.DrawLine(Pens.Gray, box.Left, box.Bottom, box.Right, box.Top);
                }
                g.DrawRectangle(Pens.Black, box);
            }
            return bitmap;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_swatches.Dispose();
            base.Dispose(disposing);
        }
    }
}
