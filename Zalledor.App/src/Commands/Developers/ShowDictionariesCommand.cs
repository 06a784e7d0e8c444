/*
 * Developer-only command that opens the dictionaries dialog, which DialogManager finds by a string
 * key.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowDictionariesCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.Dictionaries;
        public override IUICommandStatus Status => base.GetStatusForAllarenDevelopers();

        public override void Execute()
        {
            // The key is a plain string, so renaming the dialog is not caught at compile time and
            // the lookup must match exactly.
            DialogManager.Show("SlownikiD");
        }
    }
}
