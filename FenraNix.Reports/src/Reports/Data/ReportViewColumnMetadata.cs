/*
 * Describes how one report view column is shown and filled: visibility, icon or button display,
 * alignment, format, dictionary, hyperlink macro and delegates for value and style. Outside code
 * cannot change an instance. Values are filled through the builder from CreateBuilder, whose
 * properties write straight into one private instance, and Create hands that instance out once.
 * Values the builder never set fall back to each getter's default.
 */
using System;
using System.Runtime.CompilerServices;
using FenraNix.Reports.Logic;
using FenraNix.UI;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewColumnMetadata : ReportMetadataBase
    {
        #region Default instance

        private ReportViewColumnMetadata()
        {

        }

        /// <summary>
        /// Shared instance created with no stored values, so its getters return their fallbacks:
        /// IsBrowsable true, the other flags false, and the references and HorizontalAlignment
        /// null.
        /// </summary>
        public static readonly ReportViewColumnMetadata Default = new ReportViewColumnMetadata();

        #endregion

        #region Properties

        public bool IsBrowsable
        {
            // Unlike the other flags, a column is browsable unless a builder explicitly stores
            // false.
            get => GetValue(true);
            private set => SetValue(value);
        }
        public bool IsIconOnly
        {
            get => GetValue<bool>();
            private set => SetValue(value);
        }
        public bool IsButton
        {
            get => GetValue<bool>();
            private set => SetValue(value);
        }
        public bool IsRequiredForRootView
        {
            get => GetValue<bool>();
            internal set => SetValue(value);
        }
        public bool IsForeignKey
        {
            get => GetValue<bool>();
            internal set => SetValue(value);
        }
        public IColumnDescriptor RecordModelProperty
        {
            get => GetValue<IColumnDescriptor>();
            internal set => SetValue(value);
        }
        public string DictionaryName
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        public string DisplayFormat
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        public string HyperlinkMacro
        {
            get => GetValue<string>();
            private set => SetValue(value);
        }
        public UIAlignment? HorizontalAlignment
        {
            get => GetValue<UIAlignment?>();
            private set => SetValue(value);
        }
        /// <summary>
        /// Kept in its own backing field rather than in the base name/value store, so it has no
        /// fallback lookup.
        /// </summary>
        public ReportViewColumnValueDelegate ValueDelegate { get; private set; }
        public ReportViewColumnStyleDelegate StyleDelegate
        {
            get => GetValue<ReportViewColumnStyleDelegate>();
            private set => SetValue(value);
        }
        #endregion

        #region Builder

        /// <summary>
        /// Each call returns a fresh builder that owns a new, empty instance.
        /// </summary>
        public static IReportViewColumnMetadataBuilder CreateBuilder()
        {
            return new Builder();
        }
        private sealed class Builder : IReportViewColumnMetadataBuilder, IReportBuilderBase<ReportViewColumnMetadata>
        {
            /// <summary>
            /// The single instance under construction. Create sets it to null, so one builder
            /// yields at most one result.
            /// </summary>
            private ReportViewColumnMetadata m_instance = new ReportViewColumnMetadata();

            /// <summary>
            /// As a nested class, the builder can reach the metadata's private and internal
            /// setters, so each assignment lands directly on m_instance. After Create has run, any
            /// property access here dereferences null and throws.
            /// </summary>
            public bool IsBrowsable { get => m_instance.IsBrowsable; set => m_instance.IsBrowsable = value; }
            public bool IsIconOnly { get => m_instance.IsIconOnly; set => m_instance.IsIconOnly = value; }
            public bool IsButton { get => m_instance.IsButton; set => m_instance.IsButton = value; }
            public bool IsRequiredForRootView { get => m_instance.IsRequiredForRootView; set => m_instance.IsRequiredForRootView = value; }
            public bool IsForeignKey { get => m_instance.IsForeignKey; set => m_instance.IsForeignKey = value; }
            public IColumnDescriptor RecordModelProperty { get => m_instance.RecordModelProperty; set => m_instance.RecordModelProperty = value; }
            public string DictionaryName { get => m_instance.DictionaryName; set => m_instance.DictionaryName = value; }
            public string DisplayFormat { get => m_instance.DisplayFormat; set => m_instance.DisplayFormat = value; }
            public string HyperlinkMacro { get => m_instance.HyperlinkMacro; set => m_instance.HyperlinkMacro = value; }
            public UIAlignment? HorizontalAlignment { get => m_instance.HorizontalAlignment; set => m_instance.HorizontalAlignment = value; }
            public ReportViewColumnValueDelegate ValueDelegate { get => m_instance.ValueDelegate; set => m_instance.ValueDelegate = value; }
            public ReportViewColumnStyleDelegate StyleDelegate { get => m_instance.StyleDelegate; set => m_instance.StyleDelegate = value; }

            public void Validate()
            {
            }
            /// <summary>
            /// Validation runs only when validate is true. A second call throws
            /// InvalidOperationException because the first call cleared m_instance, so the returned
            /// object cannot be changed through this builder afterwards.
            /// </summary>
            public ReportViewColumnMetadata Create(bool validate)
            {
                if (m_instance == null)
                    throw new InvalidOperationException();

                if (validate)
                    Validate();

                var result = m_instance;
                m_instance = null;

                return result;
            }
        }

        #endregion
    }
}
