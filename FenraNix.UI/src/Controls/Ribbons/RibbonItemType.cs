using System;

namespace FenraNix.UI.Controls.Ribbons
{
    public enum RibbonItemType
    {
        Static,
        Button,
        CheckButton
    }

    /// <summary>
    /// The sizes a ribbon item may be shown in.
    /// </summary>
    [Flags]
    public enum RibbonItemLayoutStyle
    {
        None = 0,
        Large = 1,
        SmallWithText = 2,
        SmallWithoutText = 4,
        Medium = 8
    }

    /// <summary>
    /// The side of a bar an item link is shown on.
    /// </summary>
    public enum RibbonItemLinkAlignment
    {
        Default,
        Left,
        Right
    }
}
