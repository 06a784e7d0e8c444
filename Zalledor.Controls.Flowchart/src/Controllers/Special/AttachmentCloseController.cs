/*
 * Element controller whose value is an attachment-close model. It creates a fresh model for new
 * elements and converts the model to and from text through AllarenJsonSerializer. It edits the
 * model in a dynamic dialog window and stores the result only when the dialog returns true.
 */
using Zalledor.Forms.Flowchart.Models.Special;

namespace Zalledor.Controls.Flowchart.Controllers.Special
{
    public class AttachmentCloseController : ElementController
    {
        public override bool CreateValue(out object value)
        {
            value = new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.AttachmentCloseModel();
            return true;
        }

        public override string ConvertValueToString(object data)
        {
            if (data != null)
                return Zalledor.Data.AllarenJsonSerializer.ToString(data);
            return null;
        }

        public override object ConvertStringToValue(string value)
        {
            // A null string yields a new empty model rather than null, so an element without
            // stored text still gets a value to edit.
            if (value != null)
                return Zalledor.Data.AllarenJsonSerializer.FromString<Zalledor.Data.Internal.CRM.Events.Flowchart.Models.AttachmentCloseModel>(value);
            else
                return new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.AttachmentCloseModel();
        }

        public override void OnDetails(IElementData data)
        {
            // If Value holds anything other than this model type, the as cast passes null to the
            // view model.
            var vm = new AttachmentCloseViewModel(data.Value as Zalledor.Data.Internal.CRM.Events.Flowchart.Models.AttachmentCloseModel);
            if (UI.AllarenUIManager.CreateDynamicWindow(vm).ShowDialog() == true)
            {
                data.Value = vm.Model;
            }
        }
    }
}
