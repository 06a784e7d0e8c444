using System.Drawing;

namespace Zalledor.UI.DV
{
    /// <summary>
    /// The colours of the program's skin.
    /// </summary>
    public class DvSkinInfo
    {
        public static DvSkinInfo Current { get; } = new DvSkinInfo();

        public Color WindowBackColor => SystemColors.Control;
    }
}
