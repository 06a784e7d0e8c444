/*
 * Element controller for the stop element; opening details does nothing, and the title is the
 * resource name Stop.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class StopController : ElementController
    {
        public override void OnDetails(IElementData data)
        {
        }

        public override string GetTitle() => Zalledor.ResourcesClasses.Names.Stop;
    }
}
