/*
 * Editable view over a TaskModel: each property reads from Model and writes through SetValue with
 * its name and getter and setter lambdas. The attributes set the layout order, rows, captions and
 * editors for the fields.
 */
using System.ComponentModel;
using Zalledor.Data.Client;
using Zalledor.Data.Internal.CRM.Events.Flowchart.Models;
using Zalledor.Forms.Flowchart.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI.ViewModels;
using FenraNix.UI.Annotations;

namespace Zalledor.Controls.Flowchart.Models.Special
{
    [UIDisplay(typeof(Names))]
    public class TaskViewModel : FenraNix.UI.Components.TreeRelationModelBase
    {
        /// <summary>
        /// Hidden from property grids by Browsable(false); only the wrapped properties are edited.
        /// </summary>
        [Browsable(false)]
        public TaskModel Model { get; }

        /// <summary>
        /// Picked with a RecordSearchBox over user search results, bound through its RecordID
        /// property.
        /// </summary>
        [UILayout(18, Row = 0)]
        [UIEditor(typeof(RecordSearchBox), nameof(RecordSearchBox.RecordID))]
        [UIControlSetting(nameof(RecordSearchBox.DataSource), eDataType.CRM__Events__User__Search)]
        [DisplayName("Pracownik")]
        public int? UserID
        {
            get { return Model.UserID; }
            set { SetValue(nameof(UserID), () => Model.UserID, (v) => Model.UserID = v, value); }
        }
        [UILayout(27, Row = 1)]
        [DisplayName("Do wiadomości")]
        public bool AsMessage
        {
            get { return Model.AsMessage; }
            set { SetValue(nameof(AsMessage), () => Model.AsMessage, (v) => Model.AsMessage = v, value); }
        }

        [UILayout(35, Row = 2)]
        [DisplayName("Polecenie")]
        public string Title
        {
            get { return Model.Title; }
            set { SetValue(nameof(Title), () => Model.Title, (v) => Model.Title = v, value); }
        }

        [UILayout(43, Row = 3)]
        [UIString]
        [DisplayName("Opis")]
        public string Description
        {
            get { return Model.Description; }
            set { SetValue(nameof(Description), () => Model.Description, (v) => Model.Description = v, value); }
        }

        public void Ok()
        {

        }


        public TaskViewModel()
        {
            Model = new TaskModel();
        }
        /// <summary>
        /// Model holds the result of model.Clone() rather than the argument itself; a null model
        /// throws NullReferenceException.
        /// </summary>
        public TaskViewModel(TaskModel model)
        {
            Model = (TaskModel)model.Clone();
        }

        /// <summary>
        /// Returns a resource string shown wherever this view model is displayed as text.
        /// </summary>
        public override string ToString()
        {
            return Names.TaskModel;
        }
    }
}
