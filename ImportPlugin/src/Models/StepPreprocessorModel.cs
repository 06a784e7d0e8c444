using ImportPlugin.Enums;
using Zalledor.DynamicExpression;

namespace ImportPlugin.Models
{
    /// <summary>
    /// Gives an input field its value: a constant (or the expression, when on) or an SQL SELECT.
    /// </summary>
    public class StepPreprocessorModel
    {
        public bool IsActive { get; set; }
        public ePreprocesorMode Mode { get; set; } = ePreprocesorMode.ConstansValue;
        public string ConstansValue { get; set; }
        public string SqlQuery { get; set; }
        public DynamicExpressionContent DynamicExpression { get; set; }
    }
}
