using Zalledor.Controls.Flowchart.Controllers.Special;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Sends message or task for user.
    /// </summary>
    [Element(typeof(TaskController))]
    public class TaskElement : ImageElement
    {
        public TaskElement() : base(Icons.message_24x24)
        {
        }
    }
}
