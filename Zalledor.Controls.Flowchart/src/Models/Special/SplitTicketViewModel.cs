/*
 * Editable view over a SplitTicketModel: each public property reads from Model and writes through
 * SetValue, passing the property name with getter and setter lambdas. The UILayout, DisplayName
 * and editor attributes set the order, row, caption and editor of each field.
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
    public class SplitTicketViewModel : AllarenViewModelBase
    {
        /// <summary>
        /// Hidden from property grids by Browsable(false); the editable fields are the wrapped
        /// properties below.
        /// </summary>
        [Browsable(false)]
        public SplitTicketModel Model { get; }

        /// <summary>
        /// Edited with a RecordSearchBox bound through its RecordID property, searching stage
        /// types.
        /// </summary>
        [UILayout(23, Row = 0)]
        [UIEditor(typeof(RecordSearchBox), nameof(RecordSearchBox.RecordID))]
        [UIControlSetting(nameof(RecordSearchBox.DataSource), eDataType.CRM__Events__StageType__Search)]
        [DisplayName("Typ etapu sprawy")]
        public int? TicketStageID
        {
            get { return Model.TicketStageID; }
            set { SetValue(nameof(TicketStageID), () => Model.TicketStageID, (v) => Model.TicketStageID = v, value); }
        }
        [UILayout(32, Row = 1)]
        [DisplayName("Kopiuj załącznik główny")]
        public bool CopyMainAttachement
        {
            get { return Model.CopyMainAttachement; }
            set { SetValue(nameof(CopyMainAttachement), () => Model.CopyMainAttachement, (v) => Model.CopyMainAttachement = v, value); }
        }

        [UILayout(40, Row = 2)]
        [DisplayName("Kopiuj pozostałe załączniki")]
        public bool CopyOtherAttachments
        {
            get { return Model.CopyOtherAttachments; }
            set { SetValue(nameof(CopyOtherAttachments), () => Model.CopyOtherAttachments, (v) => Model.CopyOtherAttachments = v, value); }
        }

        public void Ok()
        {

        }


        public SplitTicketViewModel()
        {
            Model = new SplitTicketModel();
        }
        /// <summary>
        /// Model holds the result of model.Clone() rather than the argument itself; a null model
        /// throws NullReferenceException.
        /// </summary>
        public SplitTicketViewModel(SplitTicketModel model)
        {
            Model = (SplitTicketModel)model.Clone();
        }

        /// <summary>
        /// Returns a resource string used as this view model's display text.
        /// </summary>
        public override string ToString()
        {
            return Names.SplitTicketModel;
        }
    }
}
