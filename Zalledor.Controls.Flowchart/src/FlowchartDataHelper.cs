using System;
using Zalledor.Controls.Flowchart.Elements;

namespace Zalledor.Controls.Flowchart
{
    /// <summary>
    /// Groups element types into decisions, states and the pause points made up of both.
    /// </summary>
    public static class FlowchartDataHelper
    {
        /// <summary>
        /// Returns true if the element type is a decider. It is "if" or "switch state".
        /// </summary>
        public static bool IsUserDecisionElement(Type elementType)
        {
            // Subclasses count too, so a type derived from IFElement or SwitchStateElement is a
            // decision.
            return (typeof(IFElement).IsAssignableFrom(elementType) || typeof(SwitchStateElement).IsAssignableFrom(elementType));
        }

        /// <summary>
        /// Returns true if the element type is a state. It is "state" or "nested flowchart".
        /// </summary>
        public static bool IsStateElement(Type elementType)
        {
            return (typeof(StateElement).IsAssignableFrom(elementType) || typeof(NestedFlowchartElement).IsAssignableFrom(elementType));
        }

        /// <summary>
        /// Returns true if the element type is execution breakable. It is any decider or state element.
        /// </summary>
        public static bool IsExecutionBreakableElement(Type elementType)
        {
            // A type that is both a decision and a state still counts only once.
            return (IsUserDecisionElement(elementType) || IsStateElement(elementType));
        }
    }
}
