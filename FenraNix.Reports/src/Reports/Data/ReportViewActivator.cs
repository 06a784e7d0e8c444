/*
 * Turns report view definitions into view instances for one unit and caches each result per
 * definition. A lookup by name walks this unit and its base units, then hands the found definition
 * to the activator of the unit that defines it. Views of build type None become simple instances.
 * The others first need a build structure, which is assembled with an explicit stack so that
 * nested complex views are built before the views that use them. Built structures and build
 * failures are both cached, so a view whose build failed keeps failing on later requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    internal sealed class ReportViewActivator
    {
        private readonly ReportUnit m_unit;
        private ReportViewActivator BaseActivator => m_unit.BaseUnit?.ViewActivator;

        /// <summary>
        /// One entry per definition, holding either a built structure or the exception from a
        /// failed build, plus the activated instance.
        /// </summary>
        private readonly Dictionary<ReportViewDefinition, DataListCache> m_cache = new Dictionary<ReportViewDefinition, DataListCache>();

        #region Helpers

        public ReportViewActivator(ReportUnit unit)
        {
            Guard.ArgumentNotNull(unit, nameof(unit));

            m_unit = unit;
        }

        /// <summary>
        /// Walks from this unit down the base chain and returns the first definition with that
        /// name. The out unit is where it was found, or null when no unit has it.
        /// </summary>
        private ReportViewDefinition GetViewDefinition(string viewName, out ReportUnit unit)
        {
            unit = m_unit;

            do
            {
                var v = unit.ViewDefinitionProvider[viewName];
                if (v != null)
                    return v;

                unit = unit.BaseUnit;

            } while (unit != null);

            return null;
        }

        #endregion

        #region Activation core

        public ReportViewInstance GetInstance(string viewName)
        {
            var view = GetViewDefinition(viewName, out var unit);
            // Delegating to the owning unit's activator keeps a view's instance and cache in the
            // unit that defines it, so units sharing that base reuse one instance.
            return unit.ViewActivator.GetInstance(view);
        }

        private ReportViewInstance GetInstance(ReportViewDefinition view)
        {
            Guard.ArgumentNotNull(view, "dataList");

            // An entry can hold a structure but no instance yet, so the instance is checked on its
            // own.
            if (m_cache.TryGetValue(view, out var cache) && cache.Instance != null)
                return cache.Instance;

            if (view.BuildStructureType == ReportViewBuildStructureType.None)
            {
                var instance = new ReportViewInstance.SimpleInstance(m_unit, view);
                if (cache == null)
                    m_cache[view] = cache = new DataListCache();
                cache.Instance = instance;
                return cache.Instance;
            }

            // Throws when the build fails now or failed before. On success an entry for the view
            // is already stored, which the lookup below reads.
            var buildStructure = GetDataListBuildStructure(view, true);
            if (cache == null)
                cache = m_cache.TryGetValueDefault(view);
            if (buildStructure.IsVariantStructure)
            {
                cache.Instance = new ReportViewInstance.VariantInstance(m_unit, new ReportViewBuildStructureVariant(buildStructure));
                return cache.Instance;
            }

            var complexInstance = new ReportViewInstance.ComplexInstance(m_unit, buildStructure);
            cache.Instance = complexInstance;

            return cache.Instance;
        }

        #endregion
        #region Helpers

        private class DataListBuildStructureStackState
        {
            public ReportViewDefinition View { get; }
            /// <summary>
            /// Both lists record progress for one view and stay null until its state is first
            /// popped; on resume, their counts tell how many relations to skip.
            /// </summary>
            public List<Tree<ReportViewBuildStructure.SimpleListRelation>> SimpleListRelationForestBase { get; set; }
            public List<ReportViewBuildStructure.ComplexListRelation> ComplexListRelations { get; set; }

            public DataListBuildStructureStackState(ReportViewDefinition view)
            {
                View = view;
            }
        }
        private class DataListCache
        {
            public Exception BuildStructureCreateException { get; set; }
            public ReportViewBuildStructure BuildStructure { get; set; }
            public ReportViewInstance Instance { get; set; }
        }

        /// <summary>
        /// With throwException false, a new or cached failure becomes a null result; a view of type
        /// None always yields null.
        /// </summary>
        private ReportViewBuildStructure GetDataListBuildStructure(ReportViewDefinition view, bool throwException)
        {
            Guard.ArgumentNotNull(view, "dataList");

            if (view.BuildStructureType == ReportViewBuildStructureType.None)
                return null;

            DataListCache cache = null;
            if (m_cache.TryGetValue(view, out cache))
            {
                if (cache.BuildStructureCreateException != null)
                {
                    if (throwException)
                        throw cache.BuildStructureCreateException;
                    return null;
                }

                return cache.BuildStructure;
            }

            try
            {
                return CreateDataListBuildStructure(view);
            }
            catch
            {
                if (throwException)
                    throw;
                return null;
            }
        }
        private ReportViewBuildStructure CreateDataListBuildStructure(ReportViewDefinition view)
        {
            // Builds depth-first without recursion: a view that needs an unbuilt complex child
            // pushes itself back under the child and resumes after the child is cached.
            var stack = new Stack<DataListBuildStructureStackState>();
            stack.Push(new DataListBuildStructureStackState(view));
            while (stack.Count > 0)
            {
                var state = stack.Pop();
                var waitingOnChild = false;
                if (state.SimpleListRelationForestBase == null)
                    state.SimpleListRelationForestBase = new List<Tree<ReportViewBuildStructure.SimpleListRelation>>();
                if (state.ComplexListRelations == null)
                    state.ComplexListRelations = new List<ReportViewBuildStructure.ComplexListRelation>();

                try
                {
                    #region SourceListRelationsForestBase

                    // Skip resumes after relations added on an earlier pop. Simple relations never
                    // pause the loop, so on resume all of them are skipped.
                    foreach (var relation in state.View.BuildStructureDefinition.SourceListRelationsForestBase.Skip(state.SimpleListRelationForestBase.Count))
                    {
                        // Each definition tree is copied into a tree of resolved relations. The
                        // lambda gets the parent node of the new tree, or null for a root, and a
                        // root gets no foreign keys.
                        var simpleListRelationTree = relation.Transform<ReportViewBuildStructureDefinition.SourceListRelation, ReportViewBuildStructure.SimpleListRelation>((source, destinationParent) =>
                        {
                            var definition = source.Value;
                            var parent = destinationParent?.Value.View;
                            // The list view is looked up by name through the whole base chain, and
                            // the unit it comes from is not used.
                            var listView = GetViewDefinition(definition.ViewName, out _);
                            var foreignKeys = new List<ReportViewForeignKey>();

                            if (listView == null)
                                throw new Exception($"List \"{definition.ViewName}\" not found.");

                            if (parent != null)
                            {
                                // With no parent keys named, every key of the parent view that
                                // targets this list is taken; otherwise only keys whose property
                                // name is listed. For example, parent keys A and B with only B
                                // named yields just B.
                                if (definition.ParentForeignKeys.Count == 0)
                                {
                                    foreach (var foreignKey in parent.ForeignKeys)
                                        if (foreignKey.TargetViewName == listView.Name)
                                            foreignKeys.Add(foreignKey);
                                }
                                else
                                {
                                    foreach (var foreignKey in parent.ForeignKeys)
                                        if (foreignKey.TargetViewName == listView.Name && definition.ParentForeignKeys.Contains(foreignKey.Property.Name))
                                            foreignKeys.Add(foreignKey);
                                }

                                if (foreignKeys.Count == 0)
                                    throw new Exception($"There is no foreign key between \"{parent.Name}\" and \"{definition.ViewName}\".");
                            }

                            return new ReportViewBuildStructure.SimpleListRelation(definition, listView, foreignKeys);
                        });

                        state.SimpleListRelationForestBase.Add(simpleListRelationTree);
                    }

                    #endregion
                    #region ComplexListRelations

                    foreach (var relation in state.View.BuildStructureDefinition.ComplexListRelations.Skip(state.ComplexListRelations.Count))
                    {
                        var childView = GetViewDefinition(relation.ViewName, out var childUnit);
                        if (childView == null)
                            throw new Exception($"List \"{relation.ViewName}\" not found.");
                        if (childView.BuildStructureType == ReportViewBuildStructureType.None)
                        {
                            state.ComplexListRelations.Add(new ReportViewBuildStructure.ComplexListRelation(relation, childView));
                            continue;
                        }

                        // Null means the child has not been built in this activator yet. A cached
                        // failure is thrown here and handled by the catch below.
                        var childBuildStructure = GetCreatedDataListBuildStructure(childView);
                        if (childBuildStructure != null)
                        {
                            state.ComplexListRelations.Add(new ReportViewBuildStructure.ComplexListRelation(relation, childBuildStructure));
                            continue;
                        }
                        else
                        {
                            // Push the current state first so the child is popped and built before
                            // this view resumes; the loop stops here and resumes on the next pop.
                            stack.Push(state);
                            stack.Push(new DataListBuildStructureStackState(childView));
                            waitingOnChild = true;
                            break;
                        }
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    // The failure is wrapped once per view, from the failing view down through
                    // every waiting parent, and each wrapper is cached for its view. For parent A
                    // paused on child B, B's entry wraps the original error and A's entry wraps
                    // B's.
                    while (true)
                    {
                        ex = new Exception($"Unable to create list \"{state.View.Name}\" build structure.", ex);
                        m_cache[state.View] = new DataListCache { BuildStructureCreateException = ex };
                        if (stack.Count == 0)
                            break;
                        state = stack.Pop();
                    }

                    // The rethrow passes on the exception that was first caught; the wrapped ones
                    // are what later lookups of these views throw.
                    throw;
                }

                // A paused view is not cached yet because it still sits on the stack under its
                // child.
                if (waitingOnChild)
                    continue;

                m_cache[state.View] = new DataListCache { BuildStructure = new ReportViewBuildStructure(state.View, state.SimpleListRelationForestBase, state.ComplexListRelations) };
            }

            // The starting view was pushed first, so it is popped and cached last, and its entry
            // holds the finished structure.
            return m_cache[view].BuildStructure;
        }
        private ReportViewBuildStructure GetCreatedDataListBuildStructure(ReportViewDefinition view)
        {
            var cache = m_cache.TryGetValueDefault(view);
            if (cache == null)
                return null;
            if (cache.BuildStructureCreateException != null)
                throw cache.BuildStructureCreateException;
            return cache.BuildStructure;
        }

        #endregion
    }
}
