using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FenraNix.UI.Drawing
{
    /// <summary>
    /// Icon sizes in pixels; any other pixel size may be cast to it.
    /// </summary>
    public enum UIIconSize
    {
        _14 = 14,
        _16 = 16,
        Default16 = 16,
        Size16 = 16,
        Size24 = 24,
        Size32 = 32,
        Icon16 = 16,
        Icon24 = 24,
        Icon32 = 32,
        Icon64 = 64,
        Small = 16,
        Medium = 24,
        Large = 32
    }

    /// <summary>
    /// How an icon instance is picked when none has the requested size.
    /// </summary>
    public enum IconSizeSerachMode
    {
        /// <summary>The requested size only.</summary>
        Exactly,
        /// <summary>The requested size only.</summary>
        FormPrecisely,
        /// <summary>The requested size, else the nearest one.</summary>
        Any,
        /// <summary>The nearest size.</summary>
        Nearest,
        /// <summary>The requested size, else the largest smaller one.</summary>
        LargerOrSmaller,
        /// <summary>The requested size, else the smallest larger one.</summary>
        SmallerOrLarger,
        /// <summary>The smallest one not smaller than requested (scaled down), else the nearest.</summary>
        ScaleDownOrClosestUpLoad,
        Exact = Exactly,
        OnlyExact = Exactly,
        Strict = Exactly,
        ExactOrLess = LargerOrSmaller,
        RoundDown = LargerOrSmaller,
        EqualOrGreater = SmallerOrLarger,
        NotLess = ScaleDownOrClosestUpLoad,
        Popular = Nearest,
        Default = Any,
        Auto = Any
    }

    /// <summary>
    /// One size of an icon. The image is a platform image (object in the core).
    /// </summary>
    public class IconInstance
    {
        private readonly Func<object> _imageProvider;
        private object _image;

        public int Size { get; }

        public IconInstance(int size, object image)
        {
            Size = size;
            _image = image;
        }
        public IconInstance(int size, Func<object> imageProvider)
        {
            Size = size;
            _imageProvider = imageProvider;
        }

        public object GetImage()
        {
            if (_image == null && _imageProvider != null)
                _image = _imageProvider();
            return _image;
        }
    }

    public class IconInstanceCollection : List<IconInstance>
    {
        /// <summary>
        /// Makes an instance of any size (icons drawn from a font); null when the icon has fixed sizes.
        /// </summary>
        internal Func<int, IconInstance> AnySize { get; set; }

        public IconInstance Find(UIIconSize size, IconSizeSerachMode searchMode)
        {
            var pixels = (int)size;
            if (AnySize != null)
                return AnySize(pixels);

            var exact = this.FirstOrDefault(x => x.Size == pixels);
            if (exact != null)
                return exact;

            var nearest = this.OrderBy(x => Math.Abs(x.Size - pixels)).FirstOrDefault();
            switch (searchMode)
            {
                case IconSizeSerachMode.Exactly:
                case IconSizeSerachMode.FormPrecisely:
                    return null;
                case IconSizeSerachMode.LargerOrSmaller:
                    return this.Where(x => x.Size < pixels).OrderByDescending(x => x.Size).FirstOrDefault();
                case IconSizeSerachMode.SmallerOrLarger:
                    return this.Where(x => x.Size > pixels).OrderBy(x => x.Size).FirstOrDefault();
                case IconSizeSerachMode.ScaleDownOrClosestUpLoad:
                    return this.Where(x => x.Size > pixels).OrderBy(x => x.Size).FirstOrDefault() ?? nearest;
                default:
                    return nearest;
            }
        }
    }

    /// <summary>
    /// A named icon in one or more sizes.
    /// </summary>
    public class IconItem
    {
        public string Name { get; }
        public IconInstanceCollection Instances { get; } = new IconInstanceCollection();

        public IconItem(string name)
        {
            Name = name;
        }
        public IconItem(string name, params IconInstance[] instances)
            : this(name)
        {
            Instances.AddRange(instances);
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// An icon drawn from one character of an icon font; the platform draws it at any size.
    /// </summary>
    public class FontIconItem : IconItem
    {
        /// <summary>
        /// Set by the platform: gives the native object that draws the character.
        /// </summary>
        public static Func<FontIconItem, object> NativeImageProvide { get; set; }

        public FontIconSet IconSet { get; }
        public char Character { get; }

        public FontIconItem(string name, FontIconSet iconSet, char character)
            : base(name)
        {
            IconSet = iconSet;
            Character = character;
            object native = null;
            Instances.AnySize = size => new IconInstance(size, () => native ?? (native = NativeImageProvide?.Invoke(this)));
        }
    }

    /// <summary>
    /// An icon font embedded in an assembly (FontPath is the resource path) or installed under FontName.
    /// </summary>
    public class FontIconSet
    {
        public string FontName { get; }
        public string FontPath { get; }
        public Assembly FontAssembly { get; }
        /// <summary>
        /// Set when the font failed to load; it is not tried again.
        /// </summary>
        public bool Error { get; set; }
        /// <summary>
        /// The platform's loaded font.
        /// </summary>
        internal object FontCacheInternal { get; set; }

        public FontIconSet(string fontName, Assembly fontAssembly, string fontPath)
        {
            FontName = fontName;
            FontAssembly = fontAssembly;
            FontPath = fontPath;
        }
    }

    /// <summary>
    /// The icons of an app by name.
    /// </summary>
    public class IconManager
    {
        private readonly Dictionary<string, IconItem> _items = new Dictionary<string, IconItem>();

        public IconItem this[string name] => name != null && _items.TryGetValue(name, out var item) ? item : null;

        public void Add(IconItem item)
        {
            _items[item.Name] = item;
        }
    }
}
