/*
 * Element controller for connect points, where opening details does nothing and the title is an
 * empty string.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class ConnectPointController : ElementController
    {
        public override void OnDetails(IElementData data)
        {
        }

        public override string GetTitle()
        {
            return "";
        }
    }
}
