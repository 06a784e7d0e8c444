using FenraNix.UI.Annotations;

namespace Zalledor.UI
{
    /// <summary>
    /// Icons of the Font Awesome icon font, as their characters.
    /// </summary>
    [UIIconFontResource]
    public static class AllarenAwesomeIcons
    {
        public const string Globe = "\uf0ac";
        public const string Magic = "\uf0d0";
    }
}
