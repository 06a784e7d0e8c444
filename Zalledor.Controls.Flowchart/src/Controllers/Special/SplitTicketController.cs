/*
 * Element controller whose value is a split-ticket model. It creates a fresh model for new
 * elements and turns the model into text and back through the FenraNix ModelManager helpers. It
 * edits the model in a dynamic dialog window and writes the view model's model back only when the
 * dialog returns true.
 */
using Zalledor.Controls.Flowchart.Models.Special;

namespace Zalledor.Controls.Flowchart.Controllers.Special
{
    public class SplitTicketController : ElementController
    {
        public override bool CreateValue(out object value)
        {
            value = new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.SplitTicketModel();
            return true;
        }

        public override string ConvertValueToString(object data)
        {
            if (data != null)
                return FenraNix.Utils.ModelManager.ToString(data);
            return null;
        }

        public override object ConvertStringToValue(string value)
        {
            // A null string gives a new empty model instead of null, so the details dialog always
            // has a model to start from.
            if (value != null)
                return FenraNix.Utils.ModelManagerHelper<Zalledor.Data.Internal.CRM.Events.Flowchart.Models.SplitTicketModel>.FromString(value);
            else
                return new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.SplitTicketModel();
        }

        public override void OnDetails(IElementData data)
        {
            // A Value of another type reaches the view model as null through the as cast.
            var vm = new SplitTicketViewModel(data.Value as Zalledor.Data.Internal.CRM.Events.Flowchart.Models.SplitTicketModel);
            if (UI.AllarenUIManager.CreateDynamicWindow(vm).ShowDialog() == true)
            {
                data.Value = vm.Model;
            }
        }
    }
}
