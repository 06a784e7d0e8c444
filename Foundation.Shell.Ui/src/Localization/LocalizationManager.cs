using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Foundation.Shell.Ui.Localization
{
    /// <summary>
    /// Process-wide localization facade over the embedded <c>Resources/Strings.resx</c> resource.
    /// Exposes a string indexer keyed by resource key (plus <see cref="INotifyPropertyChanged"/>) so XAML
    /// can bind live <c>Text="{ui:Str Save}"</c> values that update when <see cref="SetCulture(CultureInfo)"/> switches
    /// the active culture.
    /// </summary>
    public sealed class LocalizationManager : INotifyPropertyChanged
    {
        // The resource is the single source of truth, loaded by base name.
        private const string ResourceBaseName = "Foundation.Shell.Ui.Resources.Strings";

        /// <summary>
        /// Missing keys or cultures fall back through the ResourceManager's neutral resources
        /// before reaching the key fallback.
        /// </summary>
        private static readonly ResourceManager _rm =
            new(ResourceBaseName, typeof(LocalizationManager).Assembly);

        /// <summary>Shared process-wide instance; constructed on first static access (thread-safe).</summary>
        public static LocalizationManager Instance { get; } = new();

        private CultureInfo _culture;

        // OS UI culture captured at first access, before any switch overwrites the thread culture.
        private readonly CultureInfo _systemCulture = CultureInfo.CurrentUICulture;

        private LocalizationManager()
        {
            // Starts from the OS UI culture at first access; nothing is persisted.
            _culture = CultureInfo.CurrentUICulture;
        }

        /// <summary>Indexer by resource key. Returns the bare key for a missing entry (never throws).</summary>
        public string this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key)) return string.Empty;
                try
                {
                    // A null lookup (missing key) returns the key itself, so an untranslated
                    // string shows its key.
                    return _rm.GetString(key, _culture) ?? key;
                }
                catch
                {
                    return key;
                }
            }
        }

        public CultureInfo Culture => _culture;

        /// <summary>
        /// Switches the active culture, raises <see cref="PropertyChanged"/> (indexer property name so WPF
        /// re-reads every binding on this indexer) and <see cref="CultureChanged"/>, and mirrors the
        /// culture onto the current and default thread UI culture.
        /// </summary>
        public void SetCulture(CultureInfo? culture)
        {
            var c = culture ?? _systemCulture;
            // Reassigning the same culture raises no events, so bindings are not needlessly
            // refreshed.
            if (Equals(c, _culture)) return;

            _culture = c;
            // Only the calling thread and threads created later pick up the culture; other running
            // threads keep theirs.
            Thread.CurrentThread.CurrentUICulture = c;
            CultureInfo.DefaultThreadCurrentUICulture = c;

            // "Item[]" is the name WPF uses to re-read every indexer binding on this source at
            // once.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CultureChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Culture-name convenience ("" = follow system); empty names fall back to the OS culture,
        /// unknown names leave the active culture unchanged. Unlike
        /// <see cref="CultureInfo.GetCultureInfo(string)"/> this never throws on a bad name.
        /// </summary>
        public void SetCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                SetCulture((CultureInfo?)null);
                return;
            }

            try
            {
                // GetCultureInfo returns cached read-only instances, so repeated switches to the
                // same name compare equal.
                SetCulture(CultureInfo.GetCultureInfo(cultureName));
            }
            catch (CultureNotFoundException)
            {
                // unknown culture name: leave the active culture untouched
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler? CultureChanged;
    }
}
