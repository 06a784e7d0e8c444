/*
 * Image element that shows the scripts icon and is bound to ScriptController by its Element
 * attribute; its size, shape and connectors come from ImageElement.
 */
using Zalledor.Controls.Flowchart.Controllers.Special;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Executes allaren script.
    /// </summary>
    [Element(typeof(ScriptController))]
    public class ScriptElement : ImageElement
    {
        public ScriptElement() : base(Icons.scripts_24x24)
        {
        }
    }
}
