using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Foundation.Shell.Ui.Localization
{
    /// <summary>
    /// <c>{ui:Str Key}</c> — markup extension returning a live binding to
    /// <see cref="LocalizationManager.Instance"/> for the given resource key, so the value updates when
    /// the active culture changes. Falls back to the raw key when the binding cannot produce a value.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class StrExtension : MarkupExtension
    {
        /// <summary>Resource key, e.g. "Save".</summary>
        public string Key { get; set; }

        public StrExtension()
        {
        }

        public StrExtension(string key)
        {
            Key = key;
        }

        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            // Binds the indexer path "[Key]" on the singleton, so the culture-change notification
            // refreshes this value.
            var binding = new Binding("[" + Key + "]")
            {
                Source = LocalizationManager.Instance,
                Mode = BindingMode.OneWay
            };
            // Shown when the binding cannot resolve, for example at design time.
            binding.FallbackValue = Key;
            // Delegating to Binding.ProvideValue returns a binding expression in a
            // dependency-property context, and the binding itself elsewhere.
            return binding.ProvideValue(serviceProvider);
        }
    }
}
