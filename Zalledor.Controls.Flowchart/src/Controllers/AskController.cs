/*
 * Element controller that takes its title from the resource name for a question.
 */
namespace Zalledor.Controls.Flowchart.Controllers
{
    public class AskController : ElementController
    {
        public override string GetTitle() => Zalledor.ResourcesClasses.Names.Question;
    }
}
