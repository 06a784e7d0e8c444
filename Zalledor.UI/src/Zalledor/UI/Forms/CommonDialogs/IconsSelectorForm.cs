/*
 * A dialog that lists icons read from static classes and lets the user pick one by name. The
 * constructor reads each given type with ReadIcons, turns each entry into a 32-pixel bitmap with
 * Render and adds it to m_images, so an entry's position in m_entries is also its image index.
 * Fill rebuilds the list from m_entries each time the filter text changes. Pick records the chosen
 * member's name and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.WinForms;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// The icons browser of AllarenIconManager.OpenIconsSelector: the icons of static icon classes
    /// (their public static properties and fields, read by reflection), one group per class, with
    /// a filter by name. A double click or OK picks the focused icon (SelectedName).
    /// </summary>
    internal sealed class IconsSelectorForm : ZalledorForm
    {
        private const int ImageSize = 32;

        private readonly List<IconEntry> m_entries;
        private readonly ListView m_list;
        private readonly TextBox m_filter;
        /// <summary>
        /// Images are added in m_entries order, and Fill relies on that order to show each entry's
        /// picture by its index.
        /// </summary>
        private readonly ImageList m_images = new ImageList { ImageSize = new Size(ImageSize, ImageSize), ColorDepth = ColorDepth.Depth32Bit };

        public IconsSelectorForm(IEnumerable<Type> iconTypes, string selectedName)
        {
            Text = "Icons";
            Width = 760;
            Height = 560;
            StartPosition = FormStartPosition.CenterParent;

            // Null types are skipped. Entries keep the order of the types given and, within a
            // type, the name order of ReadIcons.
            m_entries = iconTypes.Where(x => x != null).SelectMany(ReadIcons).ToList();
            foreach (var entry in m_entries)
                m_images.Images.Add(Render(entry));

            m_filter = new TextBox { Dock = DockStyle.Top };
            m_filter.TextChanged += (s, e) => Fill();

            m_list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.LargeIcon,
                LargeImageList = m_images,
                MultiSelect = false,
                HideSelection = false,
                ShowItemToolTips = true
            };
            // ItemActivate fires on a double click or on Enter over an item, and both it and OK go
            // through Pick.
            m_list.ItemActivate += (s, e) => Pick();

            var ok = new Button { Text = "OK", Width = 75 };
            ok.Click += (s, e) => Pick();
            var cancel = new Button { Text = "Cancel", Width = 75, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            CancelButton = cancel;

            Controls.Add(m_list);
            Controls.Add(m_filter);
            Controls.Add(buttons);

            // SelectedName is set before the first Fill, so the icon given is pre-selected and
            // scrolled into view.
            SelectedName = selectedName;
            Fill();
        }

        /// <summary>
        /// The name of the icon picked (the member's name), or the one given when none was.
        /// </summary>
        public string SelectedName { get; private set; }

        /// <summary>
        /// The icons listed: class and member names.
        /// </summary>
        internal IReadOnlyList<(Type Type, string Name)> Icons => m_entries.Select(x => (x.Type, x.Name)).ToList();

        private void Fill()
        {
            var filter = m_filter.Text.Trim();
            ListViewItem selected = null;
            m_list.BeginUpdate();
            try
            {
                m_list.Items.Clear();
                m_list.Groups.Clear();
                // Entries are paired with their index before grouping, so the index stays the one
                // used in m_images. GroupBy keeps the order in which types first appear, which
                // gives one group per class, keyed by its full name.
                foreach (var byType in m_entries.Select((entry, index) => (entry, index)).GroupBy(x => x.entry.Type))
                {
                    var group = m_list.Groups.Add(byType.Key.FullName, byType.Key.Name);
                    foreach (var (entry, index) in byType)
                    {
                        // The filter is a case-insensitive substring match on the member name:
                        // "arr" keeps "ArrowUp", and a blank filter keeps everything. A group is
                        // still added when the filter removes all of its entries.
                        if (filter.Length > 0 && entry.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0)
                            continue;

                        var item = new ListViewItem(entry.Name, index, group) { Tag = entry, ToolTipText = entry.Description };
                        m_list.Items.Add(item);
                        // Only the first item with the selected name is chosen, since members of
                        // different classes can share a name.
                        if (entry.Name == SelectedName && selected == null)
                            selected = item;
                    }
                }
            }
            finally
            {
                m_list.EndUpdate();
            }

            // Selected after the update: Mono's list view fails on selection changes inside one.
            if (selected != null)
            {
                selected.Selected = true;
                selected.EnsureVisible();
            }
        }

        private void Pick()
        {
            // With nothing selected, OK does nothing and the dialog stays open.
            if (m_list.SelectedItems.Count == 0)
                return;

            SelectedName = ((IconEntry)m_list.SelectedItems[0].Tag).Name;
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The class's public static properties and fields that hold an icon: an image, an icon,
        /// or (in a class marked UIIconFontResource) a character of the icon font.
        /// </summary>
        internal static IEnumerable<IconEntry> ReadIcons(Type type)
        {
            // Strings count as icons only in a class marked as an icon font resource; elsewhere
            // string members are ignored.
            var isFont = type.GetCustomAttribute<UIIconFontResourceAttribute>() != null;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;

            // Indexed and write-only properties are left out because they cannot be read without
            // arguments. Properties and fields are each wrapped in a getter and sorted together by
            // name, ignoring case.
            var members = type.GetProperties(flags).Where(x => x.GetIndexParameters().Length == 0 && x.CanRead)
                .Select(x => (Member: (MemberInfo)x, Get: (Func<object>)(() => x.GetValue(null, null))))
                .Concat(type.GetFields(flags).Select(x => (Member: (MemberInfo)x, Get: (Func<object>)(() => x.GetValue(null)))))
                .OrderBy(x => x.Member.Name, StringComparer.OrdinalIgnoreCase);

            foreach (var (member, get) in members)
            {
                object value;
                try
                {
                    value = get();
                }
                catch (Exception)
                {
                    // A member whose getter throws is skipped, and the other members are still
                    // listed.
                    continue;
                }

                // Null values, empty strings and values of other types yield nothing.
                if (value is Image || value is Icon || (isFont && value is string text && text.Length > 0))
                    yield return new IconEntry(type, member.Name, value);
            }
        }

        /// <summary>
        /// Images as they are; font characters drawn by the platform's icon fonts when it knows
        /// them, else with an installed Font Awesome font, else with the default font (the glyph
        /// may then show as a box).
        /// </summary>
        private static Image Render(IconEntry entry)
        {
            switch (entry.Value)
            {
                case Image image:
                    // A copy: the image list must not own the class's cached images.
                    return new Bitmap(image);
                case Icon icon:
                    return icon.ToBitmap();
                case string glyph:
                    // The platform converter is tried only once the platform is initialized, and
                    // its image is copied like the one above. A null image or an exception falls
                    // through to DrawGlyph.
                    if (WinFormsPlatform.IsInitialized)
                    {
                        try
                        {
                            var platformImage = WinFormsTypesConverter.ToImage(glyph, ImageSize, Color.Black);
                            if (platformImage != null)
                                return new Bitmap(platformImage);
                        }
                        catch (Exception)
                        {
                            // Drawn below.
                        }
                    }
                    return DrawGlyph(glyph);
                default:
                    // Any other value gets an empty 32-pixel bitmap, so the image indices stay
                    // aligned with m_entries.
                    return new Bitmap(ImageSize, ImageSize);
            }
        }

        /// <summary>
        /// The family is chosen when the first glyph is drawn and reused for each later one. It is
        /// the first installed family whose name contains "Awesome", ignoring case.
        /// </summary>
        private static FontFamily s_glyphFamily;

        private static Bitmap DrawGlyph(string glyph)
        {
            if (s_glyphFamily == null)
                s_glyphFamily = FontFamily.Families.FirstOrDefault(x => x.Name.IndexOf("Awesome", StringComparison.OrdinalIgnoreCase) >= 0) ?? FontFamily.GenericSansSerif;

            var bitmap = new Bitmap(ImageSize, ImageSize);
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(s_glyphFamily, ImageSize * 0.6f, GraphicsUnit.Pixel))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                g.DrawString(glyph, font, Brushes.Black, new RectangleF(0, 0, ImageSize, ImageSize), format);
            }
            return bitmap;
        }

        protected override void Dispose(bool disposing)
        {
            // The bitmaps made by Render belong to the image list, so the list is disposed with
            // the form.
            if (disposing)
                m_images.Dispose();
            base.Dispose(disposing);
        }

        internal sealed class IconEntry
        {
            public Type Type { get; }
            public string Name { get; }
            public object Value { get; }

            public IconEntry(Type type, string name, object value)
            {
                Type = type;
                Name = name;
                Value = value;
            }

            /// <summary>
            /// For a font glyph the tooltip adds each character's code point. For example, a member
            /// Name of class Icons holding 'A' gives "Icons.Name (U+0041)".
            /// </summary>
            public string Description => Value is string glyph
                ? Type.Name + "." + Name + " (" + string.Join(" ", glyph.Select(c => "U+" + ((int)c).ToString("X4", CultureInfo.InvariantCulture))) + ")"
                : Type.Name + "." + Name;
        }
    }
}
