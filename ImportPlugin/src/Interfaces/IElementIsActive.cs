/*
 * Declares an element's IsActive flag, defaulting to true, together with dynamic expression
 * content kept beside it.
 */
using Zalledor.DynamicExpression;
using Newtonsoft.Json;
using System.ComponentModel;

namespace ImportPlugin.Interfaces
{
    internal interface IElementIsActive
    {
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        bool IsActive { get; set; }

        DynamicExpressionContent IsActiveDynamicExpression { get; set; }
    }
}
