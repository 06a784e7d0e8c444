/*
 * Element controller that adds nothing and keeps all behaviour of its base class.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class DefaultController : ElementController
    {
    }
}
