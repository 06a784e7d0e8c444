/*
 * Designer for one import procedure. It wraps the model in a Procedure logic object, exposes the
 * name and the empty-value flag for editing, and lists the stages as StageVMs. Refresh renumbers
 * stages from their on-screen order, refreshes the logic and stage objects, then rebuilds the
 * stage list from the model.
 */
using Zalledor.UI;
using Zalledor.UI.ViewModels;
using ImportPlugin.Models;
using ImportPlugin.UI.Controllers;
using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using ImportPlugin.Logic;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    [UIController(typeof(ProcedureController))]
    public class ProcedureVM : AllarenViewModelBase
    {
        public Procedure Procedure { get; }
        #region Properties
        [UILayout(0), DisplayName("Nazwa")]
        public string Name
        {
            get => Procedure.Model.Name;
            set => Procedure.Model.Name = value;
        }

        [UILayout(1), DisplayName("Ignoruj wartości puste")]
        public bool IgnoreNullValues
        {
            get => Procedure.Model.IgnoreNullValues;
            set => Procedure.Model.IgnoreNullValues = value;
        }

        [UILabel(false), UIList(ViewType = UIListViewType.Page, ShowFind = true, AddCommand = "AddStage", DeleteCommand = "RemoveStage", ShowMenu = true, FocusedItemProperty = nameof(FocusedStage))]
        public List<StageVM> Stages { get; set; } = new List<StageVM>();
        public StageVM FocusedStage { get; set; }
        #endregion

        #region Methods

        [DisplayName("Odśwież"), UICommand(nameof(Name), UICommandSection.CommandBar, 39), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Refresh))]
        public void Refresh()
        {
            if (Procedure.Model == null)
                return;

            // Renumbering must run before the rebuild, because it reads the current Stages order
            // that the rebuild discards.
            ProcedureModelRenumerate();

            Procedure.Refresh();
            foreach (var stage in Stages)
                stage.Refresh();


            // The StageVMs are recreated from Procedure.Model.Stages, so the new list follows the
            // model's order.
            Stages.Clear();
            if (Procedure?.Model?.Stages != null)
            {
                foreach (var stage in Procedure.Model.Stages)
                    Stages.Add(new StageVM(stage, this));
            }
            CallAllPropertyChanged();
        }

        private void ProcedureModelRenumerate()
        {
            for (int i = 0; i < Stages.Count; i++)
            {
                var vm = Stages[i];
                // Looks up each stage by GUID. Entries with no stage or an unknown GUID are
                // skipped but still take a position, so a missing second entry means the third
                // stage gets number 3.
                var stage = Procedure.GetStage(vm?.Stage?.Model?.StageGuid);
                if (stage != null)
                    stage.Model.Number = i + 1;
            }
        }

        public override string ToString() => Procedure.Model?.Name;


        public ProcedureVM(ProcedureModel model)
        {
            Procedure = new Procedure(model);
            // Stages is still empty at this point, so this first refresh renumbers nothing and
            // only builds the stage list.
            Refresh();
        }

        #endregion
    }
}
