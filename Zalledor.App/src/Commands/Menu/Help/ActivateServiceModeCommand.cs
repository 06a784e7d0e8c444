/*
 * Help-menu entry, always available, that tries to switch on service mode. It first uses text
 * already on the clipboard and then, if that does not succeed, a value typed into a masked dialog.
 */
using System;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal;
using Zalledor.UI.Forms.CommonDialogs;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class ActivateServiceModeCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.ActivateServiceModeCommand_Caption_Tryb_serwisowy;
      public override object Image => null;
      public override float Order => 7;

      public override IUICommandStatus Status => UICommandStatus.Available;

      public override void Execute()
      {
         // When the clipboard text is accepted, the clipboard is cleared and the prompt is
         // skipped. An empty clipboard or rejected text falls through to the dialog.
         if (Clipboard.ContainsText() && AllarenUserModeManager.ActivateServiceMode(Clipboard.GetText()))
         {
            Clipboard.Clear();
            return;
         }

         using (var form = new TextValueDialog { IsPassword = true, Text = Names.ActivateServiceModeCommand_Caption_Tryb_serwisowy })
         {
            // Cancelling returns without a second activation attempt.
            if (form.ShowDialog() != DialogResult.OK)
               return;

            AllarenUserModeManager.ActivateServiceMode(form.Value);
         }
      }
   }
}
