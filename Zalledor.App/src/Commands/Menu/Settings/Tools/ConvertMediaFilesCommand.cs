/*
 * Tools command that asks for a Yes/No confirmation, runs the media conversion controller inside a
 * progress display, and then reports how many files were converted. The worker lambda stores its
 * result and any exception in locals captured from Execute. The final message is chosen by whether
 * an exception was stored.
 */
using System;
using System.Windows.Forms;
using Zalledor.Attributes;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Data;
using Zalledor.Logic;
using Zalledor.Logic.Controllers.Media;
using Zalledor.Security;
using Zalledor.UI;
using FenraNix.Sql;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class ConvertMediaFilesCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.ConvertMediaFilesCommand_Caption_Konwersja_zdjec_towarow_grup_towarow_etc;
        public override object Image => null;
        /// <summary>
        /// The status is fixed at Available, with no permission check.
        /// </summary>
        public override IUICommandStatus Status => UICommandStatus.Available;

        public override void Execute()
        {
            var dialogResult = AllarenUIManager.ShowMessageBox(Names.ConvertMediaFilesCommand_Execute_Czy_na_pewno_przeniesc_zdjecia_wraz_z_podkatalogami_do_bazy_danych_,
                string.Empty, MessageBoxButtons.YesNo);
            if (dialogResult != DialogResult.Yes)
                return;

            // Both locals are written inside the progress lambda and read after ShowProgress
            // returns.
            ZdjeciaKonwersjaWynikDTO wynik = null;
            var exp = (Exception)null;
            
            AllarenUIManager.ShowProgress(this, Names.ConvertMediaFilesCommand_Execute_Przenoszenie_zdjec, () =>
            {
                // The exception is caught inside the lambda, so it comes back through exp instead
                // of escaping ShowProgress.
                try
                {
                    wynik =  ControllerService.GetController<ICZdjeciaInternal>().Konwertuj();
                }
                catch (Exception ex)
                {
                    exp = ex;
                }
            });

            if (exp != null)
            {
                // When Konwertuj throws, the assignment to wynik never happens, so the count shows
                // 0 next to the exception message.
                AllarenUIManager.ShowMessageBox(string.Format(Names.ConvertMediaFilesCommand_Execute_Przekonwertowano__0__plikow__napotkano_blad__1_,  wynik?.IloscPrzekonwertowanychPlikow ?? 0, exp.Message), "Konwersja przerwana przez błąd", MessageBoxButtons.OK);
                return;
            }
            // The ?? 0 guard also covers a conversion that returned null.
            AllarenUIManager.ShowMessageBox(string.Format(Names.ConvertMediaFilesCommand_Execute_Przekonwertowano__0__plikow,  wynik?.IloscPrzekonwertowanychPlikow ?? 0), string.Empty, MessageBoxButtons.OK);
        }
    }
}
