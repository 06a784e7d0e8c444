/*
 * Dialog for the list of import procedures. It wraps each ProcedureModel from the given list in a
 * ProcedureVM and shows them as editable pages, with add and delete routed to named commands.
 */
using Zalledor.UI.ViewModels;
using ImportPlugin.Models;
using ImportPlugin.UI.Controllers;
using System.Collections.Generic;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    [UIController(typeof(ProcedureListController))]
    [UIWindowLayout(Width = 800, Height = 600)]
    public class ProcedureListVM : AllarenViewModelBase
    {
        public ProcedureVM Focused { get; set; }

        public void Refresh()
        {
            // Rebuilds every ProcedureVM from Models, discarding the previous wrappers, then
            // notifies all bindings.
            Procedures.Clear();
            foreach (var item in Models)
                Procedures.Add(new ProcedureVM(item));
            CallAllPropertyChanged();
        }

        public override string ToString() => "Procedury importu";

        #region Properties

        public List<ProcedureModel> Models { get; } = new List<ProcedureModel>();

        [UILabel(false), UIList(ViewType = UIListViewType.Page, FocusedItemProperty = nameof(Focused), ShowFind = true, Editable = true, AddCommand = "AddProcedure", DeleteCommand = "RemoveProcedure")]
        public IList<ProcedureVM> Procedures { get; set; } = new List<ProcedureVM>();

        #endregion
        #region Methods

        public ProcedureListVM(List<ProcedureModel> models) : this()
        {
            // Stores the caller's list itself rather than a copy, so the designer works directly
            // on the settings list passed in.
            Models = models;
            Refresh();
        }
        public ProcedureListVM()
        {

        }

        #endregion
    }
}
