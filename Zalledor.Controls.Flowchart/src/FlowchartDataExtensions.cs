/*
 * Answers structural questions about a flowchart by walking its connectors outward from the single
 * start element. Each walk collects the distinct targets of the current element's outgoing
 * connectors, follows a lone target, and treats several targets as a branch. FlowchartDataHelper
 * decides which element types count as deciders or states; these execution-breakable kinds are
 * where walks stop or reset their loop tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalledor.Controls.Flowchart
{
    /// <summary>
    /// Extensions able to inform some complex information about data schema. 
    /// </summary>
    public static class FlowchartDataExtensions
    {
        /// <summary>
        /// Returns starter element, if there is any.
        /// </summary>
        public static IElementData GetStartElement(this IFlowchartData data)
        {
            int foundValidCount = 0;

            IElementData foundValidBeginning = null;

            foreach (var x in data.Elements)
            {
                if (x.Type.IsAssignableFrom(typeof(Elements.StartElement)))
                {
                    foundValidCount++;
                    foundValidBeginning = x;
                }
            }

            // Zero matches and several matches both give null, so callers get an element only when
            // the start is unambiguous.
            if (foundValidCount != 1)
                return null;

            return foundValidBeginning;
        }

        /// <summary>
        /// Returns first execution breakable element. It is flowchart decider element or nested flowchart state element.
        /// </summary>
        public static IElementData GetFirstExecutionBreakableElement(this IFlowchartData data)
        {
            var startElement = data.GetStartElement();

            if (startElement == null)
                return null;

            var visited = new HashSet<ElementID>();

            var current = startElement.ID;

            while (true)
            {
                if (!visited.Add(current))
                    return null;

                // A set, so several connectors to the same target count as one successor.
                var next = new HashSet<ElementID>();

                foreach (var x in data.Connectors)
                {
                    if (x.From == current)
                        next.Add(x.To);
                }

                if (next.Count == 0)
                    return null;

                // At a branch the branching element itself is returned, not one of its targets;
                // for Start -> A, A -> B and A -> C with A neither decider nor state, the result
                // is A.
                if (next.Count > 1)
                    return data.GetElementDataByID(current); 

                current = next.First();

                // Only successors are tested, never the start element: for Start -> X -> If with X
                // plain, the loop passes X and returns If. Revisiting an element or reaching one
                // with no outgoing connectors gives null.
                if (FlowchartDataHelper.IsExecutionBreakableElement(data.GetElementDataByID(current).Type))
                    break;
            }

            return data.GetElementDataByID(current);
        }

        /// <summary>
        /// Verifies if element  (from) has connection (any path) with another element (to).
        /// </summary>
        public static bool ExistsConnection(this IFlowchartData data, ElementID from, ElementID to)
        {
            if (from == to)
                return true;

            // Elements whose outgoing connectors were already scanned; a target is pushed only if
            // it is not in here.
            var visited = new Stack<ElementID>();
            var isMoreThanOne = new Stack<ElementID>();

            isMoreThanOne.Push(from);

            while (isMoreThanOne.Count > 0)
            {
                var current = isMoreThanOne.Pop();

                foreach (var x in data.Connectors)
                {
                    if (x.From == current) 
                    {
                        // The target is matched as soon as a connector reaching it is seen, so the
                        // search ends without scanning from it.
                        if (x.To == to)
                            return true;

                        if (!visited.Contains(x.To))
                            isMoreThanOne.Push(x.To);
                    }
                }

                visited.Push(current);
            }

            return false;
        }

        /// <summary>
        /// Deciders are like if, and nested flowchart with state 
        /// </summary>
        public static bool ContainsUserDecisionElements(this IFlowchartData data)
        {
            foreach (var x in data.Elements)
            {
                if (FlowchartDataHelper.IsUserDecisionElement(x.Type))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// States are like state, and nested flowchart 
        /// </summary>
        public static bool ContainsStateElements(this IFlowchartData data)
        {
            foreach (var x in data.Elements)
            {
                if (FlowchartDataHelper.IsStateElement(x.Type))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks, if the flowchart contains recurrence - the decider element is in a "undecidable" recurrence.
        /// </summary>
        public static bool ContainsRecurrence(this IFlowchartData data)
        {
            var visited = new HashSet<ElementID>();

            var startElement =  data.GetStartElement();

            if (startElement == null)
                return false;

            return ContainsRecurrence(data, startElement.ID, visited);
        }

        /// <summary>
        /// Checks, if the flowchart contains recurrence - the decider element is in a "undecidable" recurrence.
        /// </summary>
        private static bool ContainsRecurrence(this IFlowchartData data, ElementID current, HashSet<ElementID> visited)
        {
            // visited is shared by the whole search and holds the start, every branch target and
            // every breakable element reached; meeting one again ends this path with false, so a
            // loop that passes through a decider or state is not counted as recurrence.
            if (!visited.Add(current))
                return false;

            // Plain elements met on the current chain since the last breakable element; it is
            // cleared whenever a breakable one is passed.
            var visitedNoStateOrDecider = new HashSet<ElementID>();

            while (true)
            {
                var next = new HashSet<ElementID>();

                foreach (var x in data.Connectors)
                {
                    if (x.From == current)
                       next.Add(x.To);
                }

                if (next.Count == 0)
                    return false;

                // Each distinct target starts a new chain; the first one reporting recurrence
                // wins, otherwise this branch reports none.
                if (next.Count > 1)
                {
                    foreach (var element in next)
                    {
                        if (data.ContainsRecurrence(element, visited))
                            return true;
                    }

                    return false;
                }

                current = next.First();

                if (FlowchartDataHelper.IsExecutionBreakableElement(data.GetElementDataByID(current).Type))
                {
                    if (!visited.Add(current))
                        return false;

                    visitedNoStateOrDecider.Clear();
                }
                else
                {
                    // A repeat means the chain looped with no decider or state in between, e.g.
                    // Start -> A -> B -> A with A and B plain returns true.
                    if (!visitedNoStateOrDecider.Add(current))
                        return true;
                }
            }
        }
    }
}
