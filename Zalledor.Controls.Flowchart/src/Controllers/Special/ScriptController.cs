/*
 * Element controller whose value is a script ID. Opening details reads the current ID and shows a
 * script selection dialog, seeded with a template read from the resources of the IElementProcessor
 * assembly. It then stores the chosen script's ID as a string.
 */
using Zalledor.Reflection;
using Zalledor.Services.Scripts;
using Zalledor.Data.Internal.CRM.Events.Flowchart;

namespace Zalledor.Controls.Flowchart.Controllers.Special
{
    public class ScriptController : ElementController
    {
        public override void OnDetails(IElementData data)
        {
            // Null is the default passed in, so no script is preselected when the value cannot be
            // read as an int.
            int? selectedScriptResult = AllarenDataHelper.TryChangeTypeDefault<int?>(data.Value, null);

            var selectedScript = ScriptManager.ShowSelectScriptDialog<IElementProcessor>(GetScriptTempalte(), selectedScriptResult);
            // A null result means no script was chosen, and the stored value stays as it was.
            if (selectedScript != null)
            {
                data.Value = selectedScript.ID.ToString();
            }
        }

        private string GetScriptTempalte()
        {
            return AssemblyResourcesHelper.GetResourceAsString(typeof(IElementProcessor).Assembly, @"Zalledor.Data.Internal.CRM.Events.Flowchart.Templates.MyProcessor.cs");
        }
    }
}
