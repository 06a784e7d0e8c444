/*
 * Base for data-exchange commands whose Status joins a shared license gate, AvailableCore, with
 * each subclass's own Available test. Failing either one hides the entry rather than disabling it.
 */
using Zalledor.App.Attributes;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange
{
   abstract class ImportExportCommandBase : AllarenAppCommand
   {
      public override IUICommandStatus Status => AvailableCore && Available ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;

      protected virtual bool AvailableCore => ApplicationInfo.License.HasExportyZProgramu()
                                          && ApplicationInfo.License.HasExportyZProgramuPodstowawe();

      protected abstract bool Available { get; }
   }
}
