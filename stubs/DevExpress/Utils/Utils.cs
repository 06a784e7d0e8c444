// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.Utils.
// Only the members the project calls; no rendering of its own beyond the WinForms base controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Imitates the library's utility types with plain WinForms classes: option enums, appearance
    /// and format holders, a mouse-args wrapper with a Handled flag, a find panel and
    /// drawing-argument holders. Setting ForeColor, BackColor or Font on an AppearanceObject also
    /// sets the matching Use flag from whether the value is empty or null, and raises Changed. Its
    /// Font getter returns the stored font, or the shared default font, when no size or style delta
    /// is set; otherwise it builds a new Font from that font on every call, with the size kept at 1
    /// or more.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum ScrollBarMode { Default, Auto, Smooth, Hidden }

    /// <summary>A format type and format string applied with string.Format.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public string GetDisplayText(object value)
        {
            if (value == null) return "";
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString)) return Convert.ToString(value);
            var f = FormatString.Contains("{") ? FormatString : "{0:" + FormatString + "}";
            try { return string.Format(f, value); } catch (FormatException) { return Convert.ToString(value); }
        }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Colours, font and text options of one visual element.</summary>
    public class AppearanceObject
    {
        private static Font s_defaultFont = Control.DefaultFont;
        private Color _foreColor, _backColor;
        private Font _font;

        public static Font DefaultFont { get => s_defaultFont; set => s_defaultFont = value ?? Control.DefaultFont; }

        public event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color ForeColor { get => _foreColor; set { _foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor { get => _backColor; set { _backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get; set; }
        public Image Image { get; set; }
        private int _fontSizeDelta;
        private FontStyle _fontStyleDelta;
        public int FontSizeDelta { get => _fontSizeDelta; set { if (_fontSizeDelta == value) return; _fontSizeDelta = value; OnChanged(); } }
        public FontStyle FontStyleDelta { get => _fontStyleDelta; set { if (_fontStyleDelta == value) return; _fontStyleDelta = value; OnChanged(); } }
        public Font Font
        {
            get
            {
                var f = _font ?? DefaultFont;
                if (FontSizeDelta == 0 && FontStyleDelta == FontStyle.Regular) return f;
                return new Font(f.FontFamily, Math.Max(1f, f.Size + FontSizeDelta), f.Style | FontStyleDelta);
            }
            set { _font = value; Options.UseFont = value != null; OnChanged(); }
        }
        public Color GetForeColor() => ForeColor.IsEmpty ? SystemColors.ControlText : ForeColor;
        public Color GetBackColor() => BackColor.IsEmpty ? SystemColors.Window : BackColor;
        public Pen GetBackPen(Drawing.GraphicsCache cache) => new Pen(GetBackColor());
        public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds)
        {
            if (cache?.Graphics == null || string.IsNullOrEmpty(text)) return;
            TextRenderer.DrawText(cache.Graphics, text, Font, bounds, GetForeColor(), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Named appearances of a control; enumerable as AppearanceObject.</summary>
    public class BaseAppearanceCollection : IEnumerable
    {
        private readonly Dictionary<string, AppearanceObject> _items = new Dictionary<string, AppearanceObject>();
        protected AppearanceObject Get(string name)
        {
            if (!_items.TryGetValue(name, out var a)) _items[name] = a = new AppearanceObject();
            return a;
        }
        public IEnumerator GetEnumerator() => _items.Values.GetEnumerator();
    }

    /// <summary>Appearances of a control in its normal, hovered and pressed states.</summary>
    public class StateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
    }

    /// <summary>Images kept in a list, addressed by index.</summary>
    public class ImageCollection : IDisposable
    {
        public List<Image> Images { get; } = new List<Image>();
        public void AddImage(Image image) => Images.Add(image);
        public void Dispose() { }
    }

    /// <summary>Mouse arguments that carry a Handled flag.</summary>
    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
        public bool Handled { get; set; }
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e) =>
            e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }

    /// <summary>The find panel a list control shows above its rows.</summary>
    public class FindPanel : Panel
    {
        public TextBox FindEdit { get; } = new TextBox { Dock = DockStyle.Fill };
        public FindPanel() { Height = 24; Dock = DockStyle.Top; Controls.Add(FindEdit); }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    public class GraphicsPaint
    {
        public void FillRectangle(Graphics g, Color color, Rectangle r)
        {
            using (var b = new SolidBrush(color)) g.FillRectangle(b, r);
        }
        public void DrawFocusRectangle(Graphics g, Rectangle r, Color foreColor, Color backColor) =>
            ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
    }

    /// <summary>The graphics a custom-draw handler paints with.</summary>
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
        public GraphicsPaint Paint { get; } = new GraphicsPaint();
        public void Dispose() { }
    }

    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
        public GraphicsCache Cache { get; set; }
    }

    public class GraphicsInfoArgs : ObjectInfoArgs { }
}

namespace DevExpress.Utils.Drawing.Helpers
{
    /// <summary>Whether window-subclassing failures are reported as exceptions.</summary>
    public class Win32SubclasserException : Exception
    {
        public static bool Allow { get; set; } = true;
    }
}

namespace DevExpress.Utils.DPI
{
    /// <summary>Scale factor of a control's device context.</summary>
    public class ScaleHelper
    {
        public ScaleHelper(float factor) { Factor = factor; }
        public float Factor { get; }
    }
}

namespace DevExpress.Utils.Animation
{
    public enum WaitingAnimatorType { Default, Ring, Bar, Line }
}
