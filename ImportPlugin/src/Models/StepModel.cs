using System;
using System.Collections.Generic;
using ImportPlugin.Interfaces;
using Zalledor.DynamicExpression;

namespace ImportPlugin.Models
{
    /// <summary>
    /// A step: the API method it calls, which file column fills which input field, and the
    /// preprocessors that give a field its value instead.
    /// </summary>
    public class StepModel : IElementIsActive
    {
        public string StepGuid { get; set; } = Guid.NewGuid().ToString();
        public int Number { get; set; }
        public string MethodUrl { get; set; }
        public bool IsActive { get; set; } = true;
        public DynamicExpressionContent IsActiveDynamicExpression { get; set; }
        /// <summary>
        /// Input field path → file column name (or #E{stage number}).
        /// </summary>
        public Dictionary<string, string> ColumnNamesMap { get; set; }
        public Dictionary<string, StepPreprocessorModel> PreprocesorMap { get; set; }
    }
}
