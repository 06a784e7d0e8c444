/*
 * Drives the import window. Footer commands start and stop a run of the selected procedure on the
 * chosen data file, and a header command next to the procedure field opens the procedures
 * designer. Execute and Stop share the view model's ExecuteToken: Execute stores a fresh token
 * source before the background run starts, and Stop cancels that same source.
 */
using Zalledor.Threading;
using Zalledor.UI;
using Zalledor.UI.Controllers;
using ImportPlugin.UI.ViewModels;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.Controllers
{
    public class ImportResultsController : AllarenController<ImportVM>
    {
        //=== Styling ===

        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;

        protected override bool HasOkButton => false;

        //=== Commands ===

        [UICommand(UICommandSection.Footer)]
        [DisplayName("Importuj")]
        public void Execute(ImportVM vm)
        {
            // A click while a run is in progress is ignored, so the running job keeps the token
            // source that Stop will cancel.
            if (vm.IsExecuting())
                return;

            vm.ExecuteToken = new System.Threading.CancellationTokenSource();
            // The procedure runs in a new database context and gets the data file name and the
            // token, so Stop can end it cooperatively.
            AllarenTaskManager.RunWithNewDbContext(() => vm.ProcedureLogic.Execute(vm.DataFile.FileName, vm.ExecuteToken.Token));
        }

        [UICommand(UICommandSection.Footer)]
        [DisplayName("Zatrzymaj")]
        public void Stop(ImportVM vm)
        {
            if (!vm.IsExecuting())
                return;

            vm.ExecuteToken.Cancel();
        }

        [UICommand(nameof(ImportVM.ProcedureID), UICommandSection.Header)]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Procedure))]
        [DisplayName("Procedury")]
        public void ShowProceduresDesigner(ImportVM vm)
        {
            // The procedure list is reloaded unless the designer call returns false.
            if (Settings.ShowProceduresDesigner() != false)
                vm.RefreshProcedures();
        }
    }
}
