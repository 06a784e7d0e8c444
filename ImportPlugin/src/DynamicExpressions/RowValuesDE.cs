/*
 * Concrete descriptor that returns any object and supplies a description of what expressions
 * should produce.
 */
using ImportPlugin.Enums;
using System.Collections.Generic;

namespace ImportPlugin.DynamicExpressions
{
    public class RowValuesDE : RowValuesBaseDE<object>
    {
        public override string ReturnDescription => $"Funkcja ma zwrócić dowolną wartość skalarną. " +
                                                    $"Metoda GetRowValue umożliwia pobranie wartości z wiersza wejściowego z uwzględnieniem pól wynikowych dla wcześniejszych etapów. " +
                                                    $"Jako parametr wejściowy przyjmuje się nazwę w pliku lub kod #E{{numer etapu}}";
        /// <summary>
        /// When rowValues is omitted, GetRowValue returns null and the helper functions return an
        /// empty string, 0 or null.
        /// </summary>
        public RowValuesDE(Zalledor.DynamicExpression.DynamicExpressionContent expressionContent, Dictionary<string, object> rowValues = null) : base(expressionContent, rowValues)
        {
        }
    }
}
