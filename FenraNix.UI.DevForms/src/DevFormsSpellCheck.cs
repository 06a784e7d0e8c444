/*
 * Attaches as-you-type spell checking to a control, using Hunspell dictionaries loaded once per
 * culture into shared storage. SpellCheck resolves the UI culture and, the first time a culture is
 * met, loads its .dic/.aff pair and an optional custom word list from disk. It then reuses one
 * spell checker held through a weak reference and binds it to the control. A repeated call for the
 * same control returns early, and the text-area editor type is registered with the checker only
 * once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Native;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms
{
    public static class DevFormsSpellCheck
    {
        private static readonly SharedDictionaryStorage s_storage = new SharedDictionaryStorage();
        /// <summary>
        /// Weak references let the last control and the checker be collected; a collected checker
        /// is rebuilt on the next call.
        /// </summary>
        private static WeakReference<Control> s_lastSpellCheckedControl;
        private static WeakReference<SpellChecker> s_spellChecker;
        private static bool s_textControlControllersRegistered;
        /// <summary>
        /// Holds the culture tried on the last load pass and is set before loading. A failed load
        /// is therefore not retried until a different culture comes in between.
        /// </summary>
        private static CultureInfo s_loaded;

        public static string DictionaryPath { get; set; }
        public static string CustomDictionaryPath { get; set; }

        internal static void SpellCheck(Control control)
        {
            // Lazy calling (prevents invoking to early on many controls)
            if (s_lastSpellCheckedControl != null && s_lastSpellCheckedControl.TryGetTarget(out var c) && c == control)
                return;

            RegisterTextControlControllers();

            // Load culture on demand
            var culture = CultureInfo.CurrentUICulture;
            // Any Polish UI culture is mapped to pl-PL, so a single dictionary file set serves
            // them all.
            if (culture.TwoLetterISOLanguageName == "pl")
                culture = new CultureInfo("pl-PL");

            if (s_loaded == null || !Equals(s_loaded, culture))
            {
                s_loaded = culture;

                if (!s_storage.Dictionaries.Any(x => Equals(x.Culture, culture)))
                {
                    var loaded = false;
                    try
                    {
                        // File names use the culture name with underscores: pl-PL gives pl_PL.dic
                        // and pl_PL.aff, under DictionaryPath or, when that is null, a dics folder
                        // beside the executable.
                        var dictionaryName = culture.ToString().Replace("-", "_");

                        var dicsPath = DictionaryPath ?? Path.Combine(Application.StartupPath, "dics");
                        var dicFile = Path.Combine(dicsPath, dictionaryName + ".dic");
                        var affFile = Path.Combine(dicsPath, dictionaryName + ".aff");
                        // The custom word list is optional; with no CustomDictionaryPath the user
                        // file is null and only the Hunspell pair is added.
                        var userFile = CustomDictionaryPath != null ? Path.Combine(CustomDictionaryPath, dictionaryName + ".txt") : null;

                        if (File.Exists(dicFile) && File.Exists(affFile))
                        {
                            LoadHunspellDictionary(culture, dicFile, affFile, userFile);
                            loaded = true;
                        }
                    }
                    catch
                    {
                    }

                    // Missing files or any exception while loading leave loaded false, ending the
                    // call without checking.
                    if (!loaded)
                        return;
                }
            }

            // This covers a culture already tried and failed on an earlier call, because the load
            // block is skipped for it.
            if (!s_storage.Dictionaries.Any(x => Equals(x.Culture, culture)))
                return;

            SpellChecker spellChecker = null;
            // An existing checker only has its culture switched; its other settings remain as they
            // were at creation.
            if (s_spellChecker?.TryGetTarget(out spellChecker) ?? false)
            {
                spellChecker.Culture = culture;
            }
            else
            {
                spellChecker = new SpellChecker();
                spellChecker.CheckAsYouTypeOptions.SuggestionCount = 8;
                spellChecker.Culture = culture;
                spellChecker.LoadOnDemand = true;
                spellChecker.ParentContainer = null;
                spellChecker.SpellCheckMode = SpellCheckMode.AsYouType;
                // The spelling and check-complete dialogs are suppressed and the remaining part is
                // not checked, leaving the as-you-type underlines and the context menu enabled
                // below.
                spellChecker.SpellingFormShowing += (sender, args) => args.Handled = true;
                spellChecker.CheckCompleteFormShowing += (sender, args) => args.Handled = true;
                spellChecker.FinishCheckingMainPart += (sender, args) => args.NeedCheckRemainingPart = false;
                s_spellChecker = new WeakReference<SpellChecker>(spellChecker);
            }

            // Each call passes a new default options object for this control.
            var options = new OptionsSpelling();
            spellChecker.SetShowSpellCheckMenu(control, true);
            spellChecker.SetSpellCheckerOptions(control, options);
            spellChecker.Check(control);

            // The control is recorded only after a check runs, so an early return keeps the
            // previously recorded control.
            s_lastSpellCheckedControl = new WeakReference<Control>(control);
        }

        private static void RegisterTextControlControllers()
        {
            // The flag makes registering the text-area editor with a text controller and a text
            // box finder a one-time step per process.
            if (!s_textControlControllersRegistered)
            {
                SpellCheckTextControllersManager.Default.RegisterTextControlController(typeof(Controls.Editors.DvTextAreaEditControl), typeof(SimpleTextEditTextController));
                SpellCheckTextBoxBaseFinderManager.Default.RegisterTextBoxFinderType(typeof(Controls.Editors.DvTextAreaEditControl), typeof(MemoEditTextBoxFinder));

                s_textControlControllersRegistered = true;
            }
        }

        private static void LoadHunspellDictionary(CultureInfo culture, string dicFile, string affFile, string customTxtFile = null)
        {
            var hunspellDictionary = new HunspellDictionary
            {
                Culture = culture,
                DictionaryPath = dicFile,
                GrammarPath = affFile,
            };
            s_storage.Dictionaries.Add(hunspellDictionary);

            // The custom list is added as a second dictionary of the same culture, only when a
            // path was passed; its file is not checked for existence here.
            if (!string.IsNullOrEmpty(customTxtFile))
            {
                s_storage.Dictionaries.Add(new SpellCheckerCustomDictionary
                {
                    Culture = culture,
                    DictionaryPath = customTxtFile,
                });
            }
        }
    }
}
