/*
 * Records a partial choice of variant values for a build structure and extends it one key at a
 * time. Each instance is immutable: ResolveNext copies the current map, adds one key, and returns
 * a new instance. GetNextValues replays the structure's template in a fixed depth-first order,
 * skipping as many keys as are already chosen and opening the child templates of chosen groups.
 * The variant is complete when the map holds VariantCount keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public sealed class ReportViewBuildStructureVariant
    {
        #region Fields

        private readonly IDictionary<string, string> _variantMap;

        #endregion

        #region Properties

        public ReportViewDefinition View => BuildStructure.View;
        public ReportViewBuildStructure BuildStructure { get; }
        public IDictionary<string, string> VariantMap => _variantMap;
        public bool IsEmptyVariant => VariantMap.Count == 0;
        /// <summary>
        /// Completeness is judged only by count, so keys must be added through ResolveNext, which
        /// follows the template order.
        /// </summary>
        public bool IsCompleteVariant => VariantMap.Count == BuildStructure.VariantCount;

        #endregion

        #region Constructors

        internal ReportViewBuildStructureVariant(ReportViewBuildStructure buildStructure)
        {
            Guard.ArgumentNotNull(buildStructure, nameof(buildStructure));
            // Rejects structures made by the single-view constructor, whose InstanceVariantCount
            // stays 0.
            if (buildStructure.InstanceVariantCount == 0)
                throw new ArgumentException("Can not create variant build structure for non variable list.", nameof(buildStructure));

            BuildStructure = buildStructure;
            _variantMap = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>());
        }
        private ReportViewBuildStructureVariant(ReportViewBuildStructure buildStructure, IDictionary<string, string> variantMap)
        {
            Guard.ArgumentNotNull(buildStructure, nameof(buildStructure));
            Guard.ArgumentNotNull(variantMap, nameof(variantMap));

            BuildStructure = buildStructure;
            _variantMap = new ReadOnlyDictionary<string, string>(variantMap);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Yields one successor for each value of the next key, paired with the key and value that
        /// were added; a complete variant yields nothing.
        /// </summary>
        internal IEnumerable<Tuple<KeyValuePair<string, string>, ReportViewBuildStructureVariant>> ResolveNext()
        {
            if (IsCompleteVariant)
                yield break;

            var nextValues = GetNextValues();
            foreach (var value in nextValues.Value)
            {
                var variantMap = new Dictionary<string, string>(VariantMap);
                variantMap.Add(nextValues.Key, value);

                yield return Tuple.Create(new KeyValuePair<string, string>(nextValues.Key, value), new ReportViewBuildStructureVariant(BuildStructure, variantMap));
            }
        }
        /// <summary>
        /// Same as the enumerating overload, but for one chosen pair; the key must equal the next
        /// key in template order and the value must be one of its options.
        /// </summary>
        internal ReportViewBuildStructureVariant ResolveNext(string key, string value)
        {
            if (IsCompleteVariant)
                throw new InvalidOperationException("Variant structure is complete.");

            var nextValues = GetNextValues();
            if (nextValues.Key != key)
                throw new ArgumentException("Unknown key or invalid key index.", nameof(key));
            if (!nextValues.Value.Contains(value))
                throw new ArgumentException("Unknown value.", nameof(value));

            var variantMap = new Dictionary<string, string>(VariantMap);
            variantMap.Add(key, value);

            return new ReportViewBuildStructureVariant(BuildStructure, variantMap);
        }

        /// <summary>
        /// Example: for a template of A (Values) then B (ListGroup of v1 and v2, where v2 nests C),
        /// B pops first, so an empty map asks for B. After B=v2, B consumes index 1 and pushes
        /// "B.v2.C", which is asked next, and A comes last.
        /// </summary>
        private KeyValuePair<string, IEnumerable<string>> GetNextValues()
        {
            var index = VariantMap.Count;

            // Entries pop in the reverse of the template's enumeration order, and child templates
            // pushed later are finished before the remaining siblings.
            var stack = new Stack<Tuple<string, KeyValuePair<string, ReportViewBuildStructure.VariantTemplateList>>>();
            foreach (var item in BuildStructure.VariantMapTemplate)
                stack.Push(Tuple.Create(item.Key, item));

            while (stack.Count > 0)
            {
                var item = stack.Pop();
                switch (item.Item2.Value.ListType)
                {
                    case ReportViewBuildStructure.VariantTemplateListType.Values:
                    case ReportViewBuildStructure.VariantTemplateListType.ListGroup:
                        // Each Values or ListGroup entry uses up one already chosen key; the first
                        // entry reached with index 0 is the next key to resolve.
                        if (index > 0)
                        {
                            index--;

                            if (item.Item2.Value.ListType == ReportViewBuildStructure.VariantTemplateListType.ListGroup)
                            {
                                // The group's chosen value is read back from the map so that only
                                // that option's child template is walked, with keys prefixed by
                                // parent key and value.
                                var childName = VariantMap[item.Item1];
                                foreach (var keyValuePair in item.Item2.Value.Items.First(x => x.VariantValue == childName).ChildVariantMap)
                                    stack.Push(Tuple.Create($"{item.Item1}.{childName}.{keyValuePair.Key}", keyValuePair));
                            }
                        }
                        else
                        {
                            return new KeyValuePair<string, IEnumerable<string>>(item.Item1, item.Item2.Value.Items.Select(i => i.VariantValue));
                        }
                        break;
                    // SingleChildList uses up no key, because its only option is implied; its
                    // nested template is opened straight away under a prefixed key.
                    case ReportViewBuildStructure.VariantTemplateListType.SingleChildList:
                        foreach (var keyValuePair in item.Item2.Value.Items.First().ChildVariantMap)
                            stack.Push(Tuple.Create($"{item.Item1}.{keyValuePair.Key}", keyValuePair));
                        break;

                    default:
                        throw new NotSupportedException("DataListBuildStructure.VariantTemplateListType");
                }
            }

            // Reached only when the walk runs out of entries before index reaches 0, which
            // ResolveNext guards against by checking IsCompleteVariant first.
            throw new Exception();
        }

        #endregion
    }
}
