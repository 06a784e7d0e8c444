using System;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;

namespace FenraNix.Reports.Data
{
    public class ReportViewMetadata : ReportMetadataBase
    {
        #region General

        /// <summary>
        /// Optional copy of template report view.
        /// </summary>
        private Func<ReportViewTemplate> ReportTemplateProvider
        {
            get => GetValue<Func<ReportViewTemplate>>();
            set => SetValue(value);
        }
        public bool HasReportTemplate => ReportTemplateProvider != null;

        #endregion
        #region UI

        /// <summary>
        /// Id menu custom command that should be fire on show macro in browser.
        /// </summary>
        public string HyperlinkMacro
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Id menu custom command that should be fire on add macro in browser.
        /// </summary>
        public string AddHyperlinkMacro
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Id menu custom command that should be fire on delete macro in browser.
        /// </summary>
        public string DeleteHyperlinkMacro
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// By default sorting column name. If not set then use sorting from first parent master element.
        /// </summary>
        public string DefaultSortColumn
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Default display column name if no display column specified in user interface.
        /// </summary>
        public string DefaultDisplayPropertyName
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Default search column name if no search column specified in user interface.
        /// </summary>
        public string DefaultSearchPropertyName
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Custom list name that should be use to create search element if no search column selected.
        /// </summary>
        public string CustomSearchListName
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        /// <summary>
        /// True if view should be hide from user interface. View could be used in tasks to populate expressions with related data.
        /// </summary>
        public bool TreatAsExtension
        {
            get => GetValue<bool>();
            private set => SetValue(value);
        }

        #endregion
        #region View model

        /// <summary>
        /// Optional type of view model for UI.
        /// </summary>
        public Type RecordModelType
        {
            get => GetValue<Type>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Optional view model factory for UI.
        /// </summary>
        public Func<object> RecordModelFactory
        {
            get => GetValue<Func<object>>();
            private set => SetValue(value);
        }
        /// <summary>
        /// View model cell style delagate for UI.
        /// </summary>
        public ReportViewStyleDelegate StyleDelegate { get; private set; }

        #endregion

        /// <summary>
        /// Shared instance built through the private constructor, so every property holds its unset
        /// value and no template provider is set.
        /// </summary>
        public static ReportViewMetadata Default = new ReportViewMetadata();

        private ReportViewMetadata()
        {
        }

        /// <summary>
        /// Returns null when no template provider is set; otherwise each call invokes the provider
        /// and returns what it produces.
        /// </summary>
        public ReportViewTemplate CreateReportTemplate()
        {
            return ReportTemplateProvider?.Invoke();
        }

        internal static IReportViewMetadataBuilder CreateBuilder() => new Builder();
        /// <summary>
        /// Single-use builder: Create hands out the instance it has been filling and then drops it,
        /// so a second Create throws.
        /// </summary>
        private class Builder : IReportViewMetadataBuilder
        {
            private ReportViewMetadata m_instance = new ReportViewMetadata();

            public ReportViewTemplate ReportTemplate { get; set; }
            public Func<ReportViewTemplate> ReportTemplateProvider { get; set; }
            public string HyperlinkMacro { get => m_instance.HyperlinkMacro; set => m_instance.HyperlinkMacro = value; }
            public string AddHyperlinkMacro { get => m_instance.AddHyperlinkMacro; set => m_instance.AddHyperlinkMacro = value; }
            public string DeleteHyperlinkMacro { get => m_instance.DeleteHyperlinkMacro; set => m_instance.DeleteHyperlinkMacro = value; }
            public string DefaultDisplayPropertyName { get => m_instance.DefaultDisplayPropertyName; set => m_instance.DefaultDisplayPropertyName = value; }
            public string DefaultSearchPropertyName { get => m_instance.DefaultSearchPropertyName; set => m_instance.DefaultSearchPropertyName = value; }
            public string DefaultSortColumn { get => m_instance.DefaultSortColumn; set => m_instance.DefaultSortColumn = value; }
            public string CustomSearchListName { get => m_instance.CustomSearchListName; set => m_instance.CustomSearchListName = value; }
            public bool TreatAsExtension { get => m_instance.TreatAsExtension; set => m_instance.TreatAsExtension = value; }
            public Type RecordModelType { get => m_instance.RecordModelType; set => m_instance.RecordModelType = value; }
            public Func<object> RecordModelFactory { get => m_instance.RecordModelFactory; set => m_instance.RecordModelFactory = value; }
            public ReportViewStyleDelegate StyleDelegate { get => m_instance.StyleDelegate; set => m_instance.StyleDelegate = value; }

            public void Validate()
            {
            }
            public ReportViewMetadata Create(bool validate)
            {
                if (m_instance == null)
                    throw new InvalidOperationException();

                if (validate)
                    Validate();

                // Taken before the provider is assigned, because the builder's own field is
                // cleared below.
                var instance = m_instance;

                // An explicit provider wins over a template; a bare template is wrapped so each
                // call returns a fresh DataClone of it.
                if (ReportTemplateProvider != null)
                    instance.ReportTemplateProvider = ReportTemplateProvider;
                else if (ReportTemplate != null)
                    instance.ReportTemplateProvider = () => ReportTemplate.DataClone();

                // Clearing the field makes further Create calls throw, so one builder never yields
                // two metadata objects.
                m_instance = null;
                return instance;
            }
        }
    }
}
