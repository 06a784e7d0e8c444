/*
 * Command first in the main settings group, with order 0, shown in the menu and toolbar with the
 * dictionaries icon. It opens a dialog through DialogManager, looked up by the name string given
 * in Execute.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowDictionariesCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption  => Names.Dictionaries;
        public override object Image => AllarenIcons.Dictionaries;
        public override float Order => 0f;

        /// <summary>
        /// Uses DialogManager.Show, while several sibling commands open their named dialogs with
        /// ShowDialog.
        /// </summary>
        public override void Execute() => DialogManager.Show("SlownikiD");
    }
}
