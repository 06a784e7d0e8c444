/*
 * Renders single glyphs from an icon font into square bitmaps. WinFormsFontIcon resolves its set's
 * font family once: it looks for an installed font by name first, and otherwise registers an
 * embedded resource from the set's assembly in a shared private font collection. It caches the
 * family on the set. A load exception marks the set as errored, so later calls return null at
 * once. WinFormsFontIconManager keeps process-wide state: the collection, guarded by one lock, and
 * a cache of Font objects keyed by family and pixel size. Its ToBitmap shrinks the font until the
 * glyph fits and then centers it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Drawing
{
    internal class WinFormsFontIcon
    {
        private readonly FontIconSet m_set;
        private readonly char m_character;

        internal WinFormsFontIcon(FontIconSet set, char character)
        {
            m_set = set;
            m_character = character;
        }

        public Bitmap ToBitmap(int size, Color color)
        {
            if (m_set.Error)
                return null;

            // A family cached on the set by an earlier call skips the whole lookup.
            var family = m_set.FontCacheInternal as FontFamily;
            if (family == null)
            {
                family = FontFamily.Families.FirstOrDefault(x => x.Name == m_set.FontName);
                if (family == null)
                {
                    var assembly = m_set.FontAssembly;

                    // Manifest resource names use dots for folders, so "Fonts/icons.ttf" becomes
                    // "Fonts.icons.ttf", and the first resource whose name ends with that text is
                    // used.
                    var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(m_set.FontPath.Replace("/", ".").Replace("\\", ".")));
                    if (resourceName != null)
                    {
                        try
                        {
                            using (var stream = assembly.GetManifestResourceStream(resourceName))
                                family = WinFormsFontIconManager.RegisterFont(m_set.FontName, stream);
                        }
                        catch
                        {
                            // Only an exception sets Error. A missing resource just leaves family
                            // null, and the method returns null without setting the flag.
                            m_set.Error = true;
                            return null;
                        }
                    }
                }

                // A null result is stored as well, which leaves the cache empty, so the next call
                // searches again.
                m_set.FontCacheInternal = family;
            }

            if (family == null)
                return null;

            return WinFormsFontIconManager.ToBitmap(family, m_character, size, color);
        }
    }

    internal class WinFormsFontIconManager
    {
        // Instance
        private static readonly object s_locker = new object();
        private static readonly Dictionary<(FontFamily, float), Font> s_sizes = new Dictionary<(FontFamily, float), Font>();
        private static PrivateFontCollection s_fonts;

        // Methods
        public static FontFamily RegisterFont(string fontName, Stream fontStream)
        {
            lock (s_locker)
            {
                // The collection is created lazily. On first creation it is empty, so the name
                // lookup is skipped.
                if (s_fonts == null)
                {
                    s_fonts = new PrivateFontCollection();
                }
                else
                {
                    // A font already registered under this name is returned as is, so the same
                    // data is not added twice.
                    var fontFamily = s_fonts.Families.FirstOrDefault(x => x.Name == fontName);
                    if (fontFamily != null)
                        return fontFamily;
                }

                var fontData = default(byte[]);
                using (var data = new MemoryStream())
                {
                    fontStream.CopyTo(data);
                    // The font is copied into managed memory so it can be copied on to
                    // unmanaged memory for AddMemoryFont.
                    fontData = data.ToArray();
                }

                // The collection keeps reading this memory, so it is unmanaged and stays
                // allocated for as long as the collection lives.
                var fontPtr = Marshal.AllocCoTaskMem(fontData.Length);
                Marshal.Copy(fontData, 0, fontPtr, fontData.Length);
                s_fonts.AddMemoryFont(fontPtr, fontData.Length);

                var font = s_fonts.Families.FirstOrDefault(x => x.Name == fontName);
                // This throws when the font data's family name differs from fontName.
                // WinFormsFontIcon.ToBitmap catches the exception and marks the set as errored.
                if (font == null)
                    throw new Exception("Wrong font name.");

                return font;
            }
        }

        public static Bitmap ToBitmap(FontFamily family, char icon, int size, Color color)
        {
            var bitmap = new Bitmap(size, size);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

                // The search starts with a pixel font size equal to the bitmap's side.
                var fontSize = (float)size;
                var text = icon.ToString();

                while (true)
                {
                    var key = (family, fontSize);
                    Font font;

                    lock (s_sizes)
                    {
                        // Fonts are cached for each family and size, and they are shared and
                        // reused by every later call. Each shrink step in the loop adds another
                        // cache entry.
                        if (!s_sizes.TryGetValue(key, out font))
                            s_sizes.Add(key, font = new Font(family, fontSize, GraphicsUnit.Pixel));
                    }

                    using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                    {
                        path.AddString(text, font.FontFamily, (int)font.Style, font.Size, new Point(0, 0), StringFormat.GenericTypographic);
                        // These are the bounds of the glyph's outline, which can start away from
                        // the drawing origin.
                        var bounds = Rectangle.Round(path.GetBounds());

                        var width = bounds.Width;
                        var height = bounds.Height;
                        if (width > size || height > size)
                        {
                            // The font shrinks in steps of 0.5 pixels. For a size of 16, it tries
                            // 16, 15.5, 15 and so on until the outline fits.
                            fontSize -= 0.5f;
                            continue;
                        }

                        // Subtracting the bounds' offset centers the glyph's visible ink rather
                        // than its origin. With size 16, width 12 and bounds.X 2, x is 0, so the
                        // ink lands at pixels 2 through 14.
                        var x = (size - width) / 2 - bounds.X;
                        var y = (size - height) / 2 - bounds.Y;

                        using (var brush = new SolidBrush(color))
                            graphics.DrawString(text, font, brush, new Point(x, y), StringFormat.GenericTypographic);

                        return bitmap;
                    }
                }
            }
        }
    }
}
