/*
 * Describes a report unit: a data source provider, argument values, registered view definitions,
 * dictionaries and images, optionally layered on a base unit. The private builder gathers views
 * and dictionaries, checks them and wraps them into fresh providers before calling the
 * constructor. View instances are requested by name through a lazily created activator, which
 * searches this unit and then its base units. A process-wide unit can be exposed through a
 * settable provider delegate.
 */
using System;
using System.Collections.Generic;
using FenraNix.Collections.ObjectModel;
using FenraNix.Sql;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportUnit
    {
        #region Static

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static Func<ReportUnit> GlobalUnitProvider { get; set; }
        /// <summary>
        /// Yields null when no provider delegate is set or when the delegate itself returns null.
        /// </summary>
        public static ReportUnit GlobalUnit => GlobalUnitProvider?.Invoke();

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static SqlQueryResolver GlobalQueryResolver { get; set; }

        public static ReportUnit CheckGlobalUnit()
        {
            return GlobalUnit ?? throw new InvalidOperationException("Global unit has not been registered.");
        }

        #endregion
        #region Fields

        private ReportViewActivator _viewActivator;

        #endregion
        #region Properties

        internal ReportViewActivator ViewActivator
        {
            // Created on first use and kept for the unit's lifetime, so its cache of view
            // instances lives as long as the unit does.
            get { return _viewActivator ?? (_viewActivator = new ReportViewActivator(this)); }
        }

        public ReportUnit BaseUnit { get; }
        public int Level { get; }
        public IReportDataSourceProvider SourceProvider { get; }
        public ReportArgumentValueCollection Arguments { get; }
        public IReportViewDefinitionProvider ViewDefinitionProvider { get; }
        public IReportDictionaryProvider DictionaryProvider { get; }
        public IImageProvider ImageProvider { get; }

        #endregion
        #region Builder

        private class Builder : IReportUnitBuilder, IReportBuilderBase<ReportUnit>
        {
            public ReportUnit BaseUnit { get; set; }
            public bool BaseUnitIsResourceContainer { get; set; }

            public IReportDataSourceProvider SourceProvider { get; set; }
            /// <summary>
            /// Create passes this same collection object to the unit, so values set here after
            /// Create are still seen by the unit.
            /// </summary>
            public ReportArgumentValueCollection Arguments { get; } = new ReportArgumentValueCollection();
            public IImageProvider ImageProvider { get; set; }

            public IList<ReportViewDefinition> Views { get; } = new ListCollection<ReportViewDefinition>();
            public IList<IReportDictionary> Dictionaries { get; } = new ListCollection<IReportDictionary>();

            public void Validate()
            {
                #region Multiple views

                // Views are later looked up by name, so names must be unique; only the first
                // repeated name is reported.
                var multipleView = Views.GetFirstNonuniqueOrDefault(p => p.Name);
                if (multipleView != null)
                    throw new Exception($"Found more then one view with name \"{multipleView.Name}\".");

                #endregion
                #region Multiple dictionaries

                var multipleDictionary = Dictionaries.GetFirstNonuniqueOrDefault(p => p.Name);
                if (multipleDictionary != null)
                    throw new Exception($"Found more then one dictionary with name \"{multipleDictionary.Name}\".");

                #endregion
                #region Resource unit

                // A base unit used as a resource container must hold no views; only its view count
                // is checked here.
                if ((BaseUnit != null) && BaseUnitIsResourceContainer)
                {
                    if (BaseUnit.ViewDefinitionProvider.Count > 0)
                        throw new Exception("Resource unit can not contains views.");
                }

                #endregion
                #region Source provider

                // Fails when neither a source provider nor a base unit is given. It also fails
                // when both are given and the provider is not the very object the base unit
                // already uses, so passing the base unit's own provider is accepted.
                if (SourceProvider == null && BaseUnit == null || SourceProvider != null && BaseUnit != null && !ReferenceEquals(SourceProvider, BaseUnit.SourceProvider))
                    throw new Exception("SourceProvider or BaseUnit must be provided.");

                #endregion
            }
            public ReportUnit Create(bool validate)
            {
                // With validate false none of these checks run, and duplicate names go straight to
                // the providers' register calls.
                if (validate)
                    Validate();

                var viewProvider = new ReportViewDefinitionProvider();
                foreach (var item in Views)
                    viewProvider.RegisterList(item);

                var dictionaryProvider = new ReportDictionaryProvider();
                foreach (var item in Dictionaries)
                    dictionaryProvider.RegisterDictionary(item);

                var imageProvider = ImageProvider;

                return new ReportUnit(BaseUnit, BaseUnitIsResourceContainer, SourceProvider, Arguments, viewProvider, dictionaryProvider, imageProvider);
            }
        }

        public static IReportUnitBuilder CreateBuilder()
        {
            return new Builder();
        }

        #endregion
        #region Helpers

        public ReportUnit(ReportUnit baseUnit, bool baseUnitIsResourceContainer, IReportDataSourceProvider sourceProvider, ReportArgumentValueCollection arguments, IReportViewDefinitionProvider viewDefinitionProvider, IReportDictionaryProvider dictionaryProvider, IImageProvider imageProvider)
        {
            BaseUnit = baseUnit;
            // Counts non-resource base links: no base gives 0, and a base at level 0 gives 1. A
            // resource-container base resets the count to 0.
            Level = baseUnit == null || baseUnitIsResourceContainer ? 0 : baseUnit.Level + 1;

            // A null source provider falls back to the base unit's provider, matching the builder
            // rule that a base unit may stand in for it.
            SourceProvider = sourceProvider ?? baseUnit.SourceProvider;
            Arguments = arguments;
            ViewDefinitionProvider = viewDefinitionProvider;
            DictionaryProvider = dictionaryProvider;
            ImageProvider = imageProvider;
        }

        public ReportViewInstance GetView(ReportViewDefinition viewDefinition)
        {
            // Resolves by name only, so the result comes from the nearest unit in the base chain
            // that defines that name, not necessarily the unit owning this definition.
            return GetView(viewDefinition.Name);
        }
        public ReportViewInstance GetView(string viewName)
        {
            return ViewActivator.GetInstance(viewName);
        }

        #endregion
    }
}
