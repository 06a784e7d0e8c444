// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.Skins.
// A skin is a named set of colours and elements; the colours come from the system palette.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
    public enum SkinProductId { Common, Editor, Grid, Ribbon, Bars, Docking, Navigation }

    public static class CommonColors
    {
        public const string Control = "Control";
        public const string ControlText = "ControlText";
        public const string DisabledText = "DisabledText";
        public const string Highlight = "Highlight";
        public const string Window = "Window";
        public const string WindowText = "WindowText";
    }

    public static class EditorsSkins
    {
        public const string SkinHyperlinkTextColor = "HyperLinkTextColor";
    }

    public static class GridSkins
    {
        public const string SkinGridGroupPanel = "GridGroupPanel";
        public const string OptFindPanelBorder = "FindPanelBorder";
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) =>
            (SkinManager.Default.Skins[(lookAndFeel ?? UserLookAndFeel.Default).SkinName] ?? SkinManager.Default.Skins[0]).GetSkin(SkinProductId.Grid);
    }

    /// <summary>Colours of a skin by name; unknown names fall back to the system colour of that name.</summary>
    public class SkinColors
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);
        public Color this[string name] { get => GetColor(name); set => _colors[name] = value; }
        public Color GetColor(string name)
        {
            if (_colors.TryGetValue(name, out var c)) return c;
            if (string.Equals(name, EditorsSkins.SkinHyperlinkTextColor, StringComparison.OrdinalIgnoreCase)) return SystemColors.HotTrack;
            var known = Color.FromName(name);
            return known.IsKnownColor ? known : Color.Empty;
        }
    }

    public class SkinElement
    {
        public SkinElement(string name) { ElementName = name; }
        public string ElementName { get; }
        public Hashtable Properties { get; } = new Hashtable();
    }

    /// <summary>One product's part of a skin: colours and named elements.</summary>
    public class Skin
    {
        private readonly Dictionary<string, SkinElement> _elements = new Dictionary<string, SkinElement>();
        public Skin(string name) { Name = name; }
        public string Name { get; }
        public SkinColors Colors { get; } = new SkinColors();
        public SkinElement this[string elementName]
        {
            get
            {
                if (string.IsNullOrEmpty(elementName)) return null;
                if (!_elements.TryGetValue(elementName, out var e)) _elements[elementName] = e = new SkinElement(elementName);
                return e;
            }
        }
    }

    public class SkinContainer
    {
        private readonly Dictionary<SkinProductId, Skin> _skins = new Dictionary<SkinProductId, Skin>();
        public SkinContainer(string skinName) { SkinName = skinName; }
        public string SkinName { get; }
        public Skin GetSkin(SkinProductId productId)
        {
            if (!_skins.TryGetValue(productId, out var s)) _skins[productId] = s = new Skin(SkinName);
            return s;
        }
    }

    public class SkinContainerCollection : CollectionBase
    {
        public SkinContainer this[int index] => (SkinContainer)List[index];
        public SkinContainer this[string name]
        {
            get
            {
                foreach (SkinContainer s in List)
                    if (string.Equals(s.SkinName, name, StringComparison.OrdinalIgnoreCase)) return s;
                return null;
            }
        }
        public void Add(SkinContainer skin) => List.Add(skin);
    }

    /// <summary>The registry of skins the look-and-feel can switch between.</summary>
    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();
        public static bool FormSkinsEnabled { get; private set; } = true;

        private SkinManager()
        {
            // Only these four skin names are registered, and each starts with empty colour and
            // element tables, while the DevExpress skin manager carries many skins with their
            // painted elements and colours.
            foreach (var name in new[] { UserLookAndFeel.DefaultSkinName, "Office 2016 Colorful", "Office 2019 Colorful", "Basic" })
                Skins.Add(new SkinContainer(name));
        }

        public SkinContainerCollection Skins { get; } = new SkinContainerCollection();
        public static void DisableFormSkins() => FormSkinsEnabled = false;
        public static void EnableFormSkins() => FormSkinsEnabled = true;
    }
}
