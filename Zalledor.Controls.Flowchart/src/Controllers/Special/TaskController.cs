/*
 * Element controller whose value is a task model. It creates a fresh model for new elements and
 * converts it to and from text with the FenraNix ModelManager helpers. It edits the model in a
 * dynamic dialog window and keeps the edited model only when the dialog returns true.
 */
using Zalledor.Controls.Flowchart.Models.Special;

namespace Zalledor.Controls.Flowchart.Controllers.Special
{
    public class TaskController : ElementController
    {
        public override bool CreateValue(out object value)
        {
            value = new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.TaskModel();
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
            // Null text produces a new empty task model rather than null, so elements saved
            // without a value still get one.
            if (value != null)
                return FenraNix.Utils.ModelManagerHelper<Zalledor.Data.Internal.CRM.Events.Flowchart.Models.TaskModel>.FromString(value);
            else
                return new Zalledor.Data.Internal.CRM.Events.Flowchart.Models.TaskModel();
        }

        public override void OnDetails(IElementData data)
        {
            // If Value is not a task model, the as cast hands null to the view model.
            var vm = new TaskViewModel(data.Value as Zalledor.Data.Internal.CRM.Events.Flowchart.Models.TaskModel);
            if (UI.AllarenUIManager.CreateDynamicWindow(vm).ShowDialog() == true)
            {
                data.Value = vm.Model;
            }
        }
    }
}
