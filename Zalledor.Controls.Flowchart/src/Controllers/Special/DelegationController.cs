/*
 * Element controller whose details action is empty, so opening details changes no element data.
 */
namespace Zalledor.Controls.Flowchart.Controllers.Special
{
    class DelegationController : ElementController
    {
        public override void OnDetails(IElementData data)
        {
        }
    }
}
