/*
 * Element controller that titles its elements with the fixed text Switch.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class SwitchStateController : ElementController
    {
        public override string GetTitle() => "Switch";
    }
}
