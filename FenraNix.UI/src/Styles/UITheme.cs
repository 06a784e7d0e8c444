using System.Collections.Generic;

namespace FenraNix.UI.Styles
{
    /// <summary>
    /// Resolves the named colours of styles ("@primary", "@link"...); a name the theme does not
    /// know goes to its base theme.
    /// </summary>
    public abstract class UITheme
    {
        public string Name { get; }
        public UITheme BaseTheme { get; }

        protected UITheme(string name, UITheme baseTheme = null)
        {
            Name = name;
            BaseTheme = baseTheme;
        }

        public virtual UIColor ResolveColor(string colorName)
        {
            return BaseTheme?.ResolveColor(colorName) ?? UIColor.Default;
        }

        /// <summary>
        /// Called when the theme becomes the current one.
        /// </summary>
        protected virtual void Apply(UITheme resolver)
        {
        }
        internal void ApplyInternal() => Apply(this);
    }

    /// <summary>
    /// The theme with no colours of its own: every name resolves to the default colour.
    /// </summary>
    public class BasicTheme : UITheme
    {
        public BasicTheme() : base("Basic")
        {
        }
    }

    /// <summary>
    /// The themes a platform offers; the first registered becomes the current one.
    /// </summary>
    public class UIThemeManager
    {
        private readonly List<UITheme> _themes = new List<UITheme>();
        private UITheme _currentTheme;

        public IList<UITheme> Themes => _themes.AsReadOnly();
        public UITheme CurrentTheme
        {
            get => _currentTheme;
            set
            {
                if (_currentTheme != value)
                {
                    _currentTheme = value;
                    value?.ApplyInternal();
                }
            }
        }

        public void RegisterTheme(UITheme theme)
        {
            _themes.Add(theme);
            if (CurrentTheme == null)
                CurrentTheme = theme;
        }
    }

    /// <summary>
    /// Turns style values into concrete ones: a named colour through the current theme, a font
    /// without name or size through the platform's default font.
    /// </summary>
    public class StyleManager
    {
        private readonly UIPlatform _platform;

        public UIColor DefaultColor { get; set; }
        public UIFont DefaultFont { get; set; }

        public StyleManager(UIPlatform platform)
        {
            _platform = platform;
        }

        public UIColor ResolveColor(UIColor color)
        {
            if (!color.IsNamed)
                return color;

            return _platform.ThemeManager.CurrentTheme?.ResolveColor(color.Name) ?? UIColor.Default;
        }
        public UIFont ResolveFont(UIFont font)
        {
            if (font.IsDefault)
                return font;

            var defaultFont = DefaultFont;
            return new UIFont(font.Name ?? defaultFont.Name, font.FontSize > 0 ? font.FontSize : defaultFont.FontSize, font.Weight, font.IsItalic);
        }
    }
}
