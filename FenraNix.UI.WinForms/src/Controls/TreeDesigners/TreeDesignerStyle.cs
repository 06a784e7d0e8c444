/*
 * Shared drawing settings for the tree designer. It holds fixed pixel metrics, one font and a
 * single-line string format used to draw and measure item text, and per-color caches of brushes
 * and pens.
 */
using System.Collections.Generic;
using System.Drawing;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    class TreeDesignerStyle
    {
        public const int LineHeight = 21;
        public const int NodeButtonSize = 7;
        public const int ContentMargin = 4;
        public const int ButtonMargin = 4;
        public const int NodeButtonAndContentMargin = 4;

        public Font NodeItemFont => _nodeItemFont;
        public StringFormat NodeItemStringFormat => _nodeItemStringFormat;
        public TextMeasurer StringMeasurer => _stringMeasurer;

        private readonly IDictionary<Color, Brush> m_brushes = new Dictionary<Color, Brush>();
        private readonly IDictionary<Color, Pen> m_pens = new Dictionary<Color, Pen>();
        private readonly Font _nodeItemFont;
        private readonly StringFormat _nodeItemStringFormat;
        private readonly TextMeasurer _stringMeasurer;

        public TreeDesignerStyle()
        {
            _stringMeasurer = new TextMeasurer();
            // Text is centered vertically in its line, never wraps, and is cut with an ellipsis
            // when it overflows.
            _nodeItemStringFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
            _nodeItemStringFormat.FormatFlags |= StringFormatFlags.NoWrap;
            _nodeItemFont = new Font("Verdana", 8.25f);
        }

        /// <summary>
        /// Creates one brush per color on first request and returns the same instance afterwards;
        /// the cache owns it for the style's lifetime, so callers must not dispose it. GetPen works
        /// the same way.
        /// </summary>
        public Brush GetBrush(Color color)
        {
            var brush = m_brushes.TryGetValueDefault(color);
            if (brush == null)
                m_brushes[color] = brush = new SolidBrush(color);

            return brush;
        }
        public Pen GetPen(Color color)
        {
            var pen = m_pens.TryGetValueDefault(color);
            if (pen == null)
                m_pens[color] = pen = new Pen(color);

            return pen;
        }
    }
}
