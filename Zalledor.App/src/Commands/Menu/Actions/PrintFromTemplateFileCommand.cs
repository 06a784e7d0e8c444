/*
 * Lets the user choose a template file and then opens the WydrukZSzablonu dialog with the chosen
 * path.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Actions
{
    [AllarenAppCommandExport]
    internal class PrintFromTemplateFileCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuDzialania;
        public override string Caption => Names.PrintFromTemplateFileCommand_Caption_Wydruk_z_szablonu;
        public override object Image => AllarenIcons.Printer;
        public override float Order => 1;

        public override void Execute()
        {
            string templateFile = null;
            // The filter lists XML files first and all files second. The dialog opens only when
            // SelectFile returns true, and the path arrives through the ref argument.
            if (AllarenUIFileManager.SelectFile(ref templateFile, "Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*||", Names.PrintFromTemplateFileCommand_Execute_Wybor_szablonu))
                DialogManager.ShowDialog(ViewName.WydrukZSzablonu, templateFile);
        }
    }
}
