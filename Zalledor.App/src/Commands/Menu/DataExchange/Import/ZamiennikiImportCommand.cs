/*
 * Opens the ImportZamiennikiD dialog. Availability depends only on the license's HasZamienniki.
 */
using Zalledor.App.Attributes;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
    [AllarenAppCommandExport]
    internal class ZamiennikiImportCommand : ImportCommandBase
    {
        public override string Caption => ResourcesClasses.Names.Replacements;
        protected override bool Available => ApplicationInfo.License.HasZamienniki();

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ImportZamiennikiD);
        }
    }
}
