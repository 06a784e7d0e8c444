/*
 * Reuses the single-pick view model but re-declares Items with Multiple select mode, so several
 * rows can be chosen and all land in SelectedNodes together.
 */
using System.Collections.Generic;
using FenraNix.UI.Annotations;
using FenraNix.UI;
using FenraNix.IO;

namespace FenraNix.IO.UI.ViewModels
{
    internal class SelectLinksViewModel : SelectLinkViewModel
    {
        [UIList(ReadOnly = true, Editable = false, ShowMenu = false, SelectMode = UIListSelectMode.Multiple,
            FocusedRowProperty = nameof(ItemsFocusedRow), SelectedRowsProperty = nameof(ItemsSelectedRowsReal), EnterCommand = nameof(Enter))]
        public override IList<Item> Items => base.Items;
    }
}
