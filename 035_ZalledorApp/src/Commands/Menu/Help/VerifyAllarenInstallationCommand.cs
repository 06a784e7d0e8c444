using System;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.Standard;
using Zalledor.App.Resources;
using Zalledor.Data.DB;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class VerifyAllarenInstallationCommand : ShowDataGridInFullViewCommandBase
   {
      class FileInfoModel
      {
         [UIListColumn(71, Order = 0, Size = 5)]
         public string FileName { get; internal set; }

         [UIListColumn(73, Order = 1, Size = 1, HorizontalAlignment = TextAlignment.Center)]
         public string Patch { get; internal set; }

         [UIListColumn(75, Order = 1, Size = 2)]
         public string Status { get; internal set; }
      }

      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.VerifyAllarenInstallationCommand_Caption_Sprawdz_instalacje_programu;
      public override object Image => null;
      public override float Order => 8;

      public override IUICommandStatus Status => UICommandStatus.Available;

      public VerifyAllarenInstallationCommand()
      {
      }
   }
}
