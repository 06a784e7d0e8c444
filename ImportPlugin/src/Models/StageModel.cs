using System;
using System.Collections.Generic;
using ImportPlugin.Interfaces;
using Zalledor.DynamicExpression;

namespace ImportPlugin.Models
{
    /// <summary>
    /// A stage: the API controller its steps call and the return field kept as #E{Number}.
    /// </summary>
    public class StageModel : IElementIsActive
    {
        public string StageGuid { get; set; } = Guid.NewGuid().ToString();
        public int Number { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;
        public DynamicExpressionContent IsActiveDynamicExpression { get; set; }
        public string ControllerUrl { get; set; }
        public string OutputFieldPath { get; set; }
        public List<StepModel> Steps { get; set; } = new List<StepModel>();
    }
}
