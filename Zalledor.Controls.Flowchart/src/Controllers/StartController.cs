/*
 * Element controller for the start element; opening details does nothing, and the title is the
 * resource name Start.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class StartController : ElementController
    {
        public override void OnDetails(IElementData data)
        {
        }

        public override string GetTitle() => Zalledor.ResourcesClasses.Names.Start;
    }
}
