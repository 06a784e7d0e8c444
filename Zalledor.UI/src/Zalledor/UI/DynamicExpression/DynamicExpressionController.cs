using Zalledor.UI.Controllers;

namespace Zalledor.UI.DynamicExpression
{
    /// <summary>
    /// The expression editor's OK and Cancel: its caller takes the expression once it is confirmed.
    /// </summary>
    public class DynamicExpressionController : AllarenController<DynamicExpressionVM>
    {
        protected override bool HasApplyButton => false;
    }
}
