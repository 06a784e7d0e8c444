/*
 * Gives the value for one input field: the result of a SQL query, or a dynamic expression run over
 * the row, or else the constant. Step.Execute uses it for every leaf that has an active
 * preprocessor.
 */
using System.Collections.Generic;
using ImportPlugin.DynamicExpressions;
using ImportPlugin.Enums;
using ImportPlugin.Models;
using Zalledor.Data.DB;
using Zalledor.DynamicExpression;

namespace ImportPlugin.Logic.Proprocessor
{
    /// <summary>
    /// The value a preprocessor gives an input field for a row.
    /// </summary>
    public static class Preprocessor
    {
        public static object GetValue(StepPreprocessorModel model, Dictionary<string, object> values)
        {
            if (model.Mode == ePreprocesorMode.SqlQuery)
                return DbManager.ExecuteScalar<object>(model.SqlQuery);
            // A missing expression, or one that is not enabled, falls through to the constant.
            if (model.DynamicExpression?.Enable == true)
                return DynamicExpressionRunner.Run(new RowValuesDE(model.DynamicExpression, values));
            return model.ConstansValue;
        }
    }
}
