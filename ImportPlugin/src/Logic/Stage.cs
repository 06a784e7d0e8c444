using System.Collections.Generic;
using System.Linq;
using ImportPlugin.DynamicExpressions;
using ImportPlugin.Models;
using Zalledor.DynamicExpression;

namespace ImportPlugin.Logic
{
    /// <summary>
    /// A stage of a procedure: its active steps are called in order; the value of the output
    /// field of the last call's result is the stage's output.
    /// </summary>
    public class Stage
    {
        public StageModel Model { get; }
        public Procedure Procedure { get; }
        public List<Step> Steps { get; private set; } = new List<Step>();

        public Stage(StageModel model, Procedure procedure)
        {
            Model = model;
            Procedure = procedure;
            Refresh();
        }

        public void Refresh()
        {
            if (Model.Steps == null)
                Model.Steps = new List<StepModel>();
            Steps = Model.Steps.OrderBy(x => x.Number).Select(x => new Step(x)).ToList();
        }

        public Step GetStep(string stepGuid) => Steps.FirstOrDefault(x => x.Model.StepGuid == stepGuid);

        public void AddStep(StepModel model)
        {
            model.Number = Model.Steps.Count + 1;
            Model.Steps.Add(model);
            Refresh();
        }

        public void RemoveStep(string stepGuid)
        {
            Model.Steps.RemoveAll(x => x.StepGuid == stepGuid);
            Refresh();
        }

        internal bool IsActive(Dictionary<string, object> values) => IsElementActive(Model.IsActive, Model.IsActiveDynamicExpression, values);

        internal object Execute(Dictionary<string, object> values)
        {
            object result = null;
            foreach (var step in Steps)
                if (IsElementActive(step.Model.IsActive, step.Model.IsActiveDynamicExpression, values))
                    result = step.Execute(values, Procedure.Model.IgnoreNullValues);
            if (string.IsNullOrEmpty(Model.OutputFieldPath))
                return result;
            // The designer keeps the output field's name (its list's key); its path is the steps'.
            var path = Steps.SelectMany(x => x.GetAllReturnLeafs()).FirstOrDefault(x => x.Name == Model.OutputFieldPath)?.Path ?? Model.OutputFieldPath;
            return path.Length == 0 ? result : Step.GetValue(result, path);
        }

        /// <summary>
        /// An element is active when switched on and, with its expression on, the expression
        /// returns true for the row.
        /// </summary>
        internal static bool IsElementActive(bool isActive, DynamicExpressionContent expression, Dictionary<string, object> values)
            => isActive && (expression?.Enable != true || (bool)DynamicExpressionRunner.Run(new RowExecuteDE(expression, values)));
    }
}
