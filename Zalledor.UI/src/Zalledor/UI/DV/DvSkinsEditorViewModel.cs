using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.DV
{
    /// <summary>
    /// Stand-in for the vendor's skin editor (a program of the vendor, not here): the program's
    /// skins (DvSkinManager; it has one) with their colours, and the one chosen applied as the
    /// skin the program draws with.
    /// </summary>
    public class DvSkinsEditorViewModel
    {
        [UIList(ReadOnly = true, FocusedRowProperty = nameof(Skin))]
        public IList<DvSkinInfo> Skins { get; } = new[] { DvSkinManager.UserSkin };

        [Browsable(false)]
        public DvSkinInfo Skin { get; set; } = DvSkinManager.UserSkin;

        [UICommand]
        public void Apply() => DvSkinManager.CurrentSkin = Skin;

        public override string ToString() => "DevExpress Skins";
    }
}
