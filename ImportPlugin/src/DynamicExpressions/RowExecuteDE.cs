using System.Collections.Generic;

namespace ImportPlugin.DynamicExpressions
{
    /// <summary>
    /// Row expression that decides whether a stage or step runs for the row.
    /// </summary>
    public class RowExecuteDE : RowValuesBaseDE<bool>
    {
        public override string ReturnDescription => "Funkcja ma zwrócić true, gdy element ma zostać wykonany dla wiersza. " +
                                                    "Metoda GetRowValue umożliwia pobranie wartości z wiersza wejściowego.";
        public override object ReturnDefaultValue => true;

        public RowExecuteDE(Zalledor.DynamicExpression.DynamicExpressionContent expressionContent, Dictionary<string, object> rowValues = null) : base(expressionContent, rowValues)
        {
        }
    }
}
