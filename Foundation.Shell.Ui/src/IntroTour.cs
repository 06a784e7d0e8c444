/*
 * Builds the localized steps of the intro tour and decides when to show it. MaybeAutoShow shows it
 * at most once per session, and only when the saved settings don't record CurrentVersion as seen.
 * Show opens IntroTourWindow modally, then in a finally block records the current version as seen
 * through SettingsBus. Raising CurrentVersion therefore shows the tour again to users who saw an
 * older one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    public sealed record TourStep(string Glyph, string Title, string Body);
    public static class IntroTour
    {
        /// <summary>
        /// Compared with the saved IntroTourVersion; any saved value below this brings the tour
        /// back.
        /// </summary>
        public const int CurrentVersion = 2;

        /// <summary>
        /// Each glyph is a single character built from a code point and shown as one step's icon.
        /// </summary>
        private static readonly string GlyphHome = char.ConvertFromUtf32(0xE80F);
        private static readonly string GlyphModes = char.ConvertFromUtf32(0xE71D);
        private static readonly string GlyphSearch = char.ConvertFromUtf32(0xE721);
        private static readonly string GlyphTags = char.ConvertFromUtf32(0xE8EC);
        private static readonly string GlyphPreview = char.ConvertFromUtf32(0xE890);
        private static readonly string GlyphCloud = char.ConvertFromUtf32(0xE753);
        private static readonly string GlyphDisk = char.ConvertFromUtf32(0xEB05);
        private static readonly string GlyphCommands = char.ConvertFromUtf32(0xE756);
        private static readonly string GlyphTools = char.ConvertFromUtf32(0xE90F);
        private static readonly string GlyphSettings = char.ConvertFromUtf32(0xE713);

        /// <summary>
        /// Process-wide flag set by Show, so an auto-show is skipped after any showing this
        /// session, manual ones included.
        /// </summary>
        private static bool _shownThisSession;

        public static IReadOnlyList<TourStep> BuildSteps()
        {
            var l = LocalizationManager.Instance;
            // Strings are looked up on every call, so each tour uses the language current at that
            // moment; the window pages through the ten steps in this order.
            return new List<TourStep>
            {
                new(GlyphHome, l["IntroTour_Welcome_Title"], l["IntroTour_Welcome_Body"]),
                new(GlyphModes, l["IntroTour_Modes_Title"], l["IntroTour_Modes_Body"]),
                new(GlyphSearch, l["IntroTour_Search_Title"], l["IntroTour_Search_Body"]),
                new(GlyphTags, l["IntroTour_Tags_Title"], l["IntroTour_Tags_Body"]),
                new(GlyphPreview, l["IntroTour_Preview_Title"], l["IntroTour_Preview_Body"]),
                new(GlyphCloud, l["IntroTour_Cloud_Title"], l["IntroTour_Cloud_Body"]),
                new(GlyphDisk, l["IntroTour_Disk_Title"], l["IntroTour_Disk_Body"]),
                new(GlyphCommands, l["IntroTour_Commands_Title"], l["IntroTour_Commands_Body"]),
                new(GlyphTools, l["IntroTour_Power_Title"], l["IntroTour_Power_Body"]),
                new(GlyphSettings, l["IntroTour_Customize_Title"], l["IntroTour_Customize_Body"]),
            };
        }

        public static void MaybeAutoShow(Window? owner)
        {
            if (_shownThisSession) return;
            UiSettings s;
            try
            {
                // Null from Load counts as fresh settings, which haven't seen the tour. A load
                // failure returns without setting the session flag, so a later call may try again.
                s = SettingsStore.Load() ?? new UiSettings();
            }
            catch
            {
                return;
            }
            if (s.HasSeenIntroTour && s.IntroTourVersion >= CurrentVersion) return;
            Show(owner);
        }

        public static void Show(Window? owner)
        {
            // Set before showing, so a MaybeAutoShow call during the modal loop doesn't open a
            // second tour.
            _shownThisSession = true;
            try
            {
                var w = new IntroTourWindow(BuildSteps()) { Owner = owner };
                // Without an owner, the window centres on the screen.
                if (owner is null) w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning("[IntroTour] Show failed: " + ex.Message);
            }
            finally
            {
                // Marking happens even when the window failed to open, so a failing tour isn't
                // attempted again on the next start.
                MarkSeen();
            }
        }

        private static void MarkSeen()
        {
            try
            {
                SettingsBus.UpdateAndNotify(s =>
                {
                    // Reports whether anything actually changed, so an already-current record
                    // passes false to UpdateAndNotify.
                    bool changed = !s.HasSeenIntroTour || s.IntroTourVersion < CurrentVersion;
                    s.HasSeenIntroTour = true;
                    s.IntroTourVersion = CurrentVersion;
                    return changed;
                });
            }
            catch (Exception ex)
            {
                // A failure is only logged; the session flag still prevents another showing in
                // this session.
                Logger.GetCommonLogger().LogDebug("[IntroTour] MarkSeen failed: " + ex.Message);
            }
        }
    }
}
