// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraSpellChecker.
// Dictionaries are word lists read from the files (Hunspell .dic stems, one custom word a line);
// Check collects the words of a control's text that no loaded dictionary of the culture knows.
// Nothing is underlined (no rendering of its own).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraSpellChecker
{
    /// <summary>
    /// Builds word sets from dictionary files and reports the letter runs of a control's text that
    /// none of them contains. Every SharedDictionaryStorage adds itself to a static list when it is
    /// constructed. Check gathers the dictionaries of all of these whose culture equals its own,
    /// and each dictionary reads its file once, on its first lookup. After filling
    /// LastMisspelledWords, Check raises FinishCheckingMainPart and, in OnDemand mode, one of the
    /// two form-showing events.
    /// </summary>
    public enum SpellCheckMode { OnDemand, AsYouType }

    public interface ISpellCheckerDictionary
    {
        CultureInfo Culture { get; set; }
        bool Contains(string word);
    }

    public abstract class SpellCheckerDictionaryBase : ISpellCheckerDictionary
    {
        private HashSet<string> _words;
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
        public string DictionaryPath { get; set; }
        public bool Contains(string word) => Words.Contains(word) || Words.Contains(word.ToLower(Culture));
        private HashSet<string> Words => _words ?? (_words = Load());
        protected abstract IEnumerable<string> ReadWords();
        private HashSet<string> Load()
        {
            try { return new HashSet<string>(ReadWords().Where(w => w.Length > 0)); }
            catch (IOException) { return new HashSet<string>(); }
        }
    }

    /// <summary>A Hunspell dictionary: the stems of the .dic file (affix rules are not applied).</summary>
    public class HunspellDictionary : SpellCheckerDictionaryBase
    {
        public string GrammarPath { get; set; }
        protected override IEnumerable<string> ReadWords() =>
            File.Exists(DictionaryPath) ? File.ReadLines(DictionaryPath).Skip(1).Select(l => l.Split('/')[0].Trim()) : Enumerable.Empty<string>();
    }

    /// <summary>A user word list, one word a line; the file need not exist.</summary>
    public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
    {
        protected override IEnumerable<string> ReadWords() =>
            File.Exists(DictionaryPath) ? File.ReadLines(DictionaryPath).Select(l => l.Trim()) : Enumerable.Empty<string>();
    }

    public class SharedDictionaryStorage : Component
    {
        public List<ISpellCheckerDictionary> Dictionaries { get; } = new List<ISpellCheckerDictionary>();
        internal static readonly List<SharedDictionaryStorage> All = new List<SharedDictionaryStorage>();
        public SharedDictionaryStorage() { All.Add(this); }
    }

    public class CheckAsYouTypeOptions { public int SuggestionCount { get; set; } = 5; }
    public class OptionsSpelling { }

    public class FormShowingEventArgs : HandledEventArgs { }
    public delegate void FormShowingEventHandler(object sender, FormShowingEventArgs e);
    public class FinishCheckingMainPartEventArgs : EventArgs { public bool NeedCheckRemainingPart { get; set; } = true; }
    public delegate void FinishCheckingMainPartEventHandler(object sender, FinishCheckingMainPartEventArgs e);

    /// <summary>Checks the text of controls against the shared dictionaries of its culture.</summary>
    public class SpellChecker : Component
    {
        private readonly Dictionary<Control, bool> _showMenu = new Dictionary<Control, bool>();
        private readonly Dictionary<Control, OptionsSpelling> _options = new Dictionary<Control, OptionsSpelling>();

        public event FormShowingEventHandler SpellingFormShowing;
        public event FormShowingEventHandler CheckCompleteFormShowing;
        public event FinishCheckingMainPartEventHandler FinishCheckingMainPart;

        public CheckAsYouTypeOptions CheckAsYouTypeOptions { get; } = new CheckAsYouTypeOptions();
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public bool LoadOnDemand { get; set; }
        public Control ParentContainer { get; set; }
        public SpellCheckMode SpellCheckMode { get; set; }
        /// <summary>Words of the last checked text that no dictionary knows.</summary>
        public IList<string> LastMisspelledWords { get; private set; } = Array.Empty<string>();

        public void SetShowSpellCheckMenu(Control control, bool value) => _showMenu[control] = value;
        public void SetSpellCheckerOptions(Control control, OptionsSpelling options) => _options[control] = options;

        public void Check(Control control)
        {
            var dictionaries = SharedDictionaryStorage.All.SelectMany(s => s.Dictionaries).Where(d => Equals(d.Culture, Culture)).ToList();
            var words = Regex.Matches(control?.Text ?? "", @"\p{L}+").Cast<Match>().Select(m => m.Value);
            LastMisspelledWords = dictionaries.Count == 0 ? new List<string>() : words.Where(w => !dictionaries.Any(d => d.Contains(w))).Distinct().ToList();
            var finish = new FinishCheckingMainPartEventArgs();
            FinishCheckingMainPart?.Invoke(this, finish);
            if (SpellCheckMode == SpellCheckMode.OnDemand)
            {
                // Only the event is raised here: no spelling dialog opens and Handled is not read,
                // whereas the real checker shows its spelling dialog.
                var e = new FormShowingEventArgs();
                (LastMisspelledWords.Count > 0 ? SpellingFormShowing : CheckCompleteFormShowing)?.Invoke(this, e);
            }
        }
    }
}

namespace DevExpress.XtraSpellChecker.Native
{
    /// <summary>Which text controller serves which editor type.</summary>
    public class SpellCheckTextControllersManager
    {
        public static SpellCheckTextControllersManager Default { get; } = new SpellCheckTextControllersManager();
        public Dictionary<Type, Type> Controllers { get; } = new Dictionary<Type, Type>();
        public void RegisterTextControlController(Type controlType, Type controllerType) => Controllers[controlType] = controllerType;
    }

    /// <summary>Which text-box finder serves which editor type.</summary>
    public class SpellCheckTextBoxBaseFinderManager
    {
        public static SpellCheckTextBoxBaseFinderManager Default { get; } = new SpellCheckTextBoxBaseFinderManager();
        public Dictionary<Type, Type> Finders { get; } = new Dictionary<Type, Type>();
        public void RegisterTextBoxFinderType(Type controlType, Type finderType) => Finders[controlType] = finderType;
    }

    public class SimpleTextEditTextController { }
    public class MemoEditTextBoxFinder { }
}
