/*
 * Keeps DevExpress controls in line with one platform's default font, colours and a shared font
 * size delta. Initialize stores the platform, creates one shared StyleController and copies the
 * platform default font into the DevExpress defaults; after that, each font delta change from
 * WinFormsDynamicViewHelper is written into that controller's appearance. The Register overloads
 * use one of two helpers. CustomRegister reapplies a font delta whenever the shared controller's
 * PropertiesChanged fires, while CustomSkinChangedRegister reapplies colours only when
 * OnCurrentSkinChanged is called. Initialize must run before any Register, because the style
 * actions read Platform and GlobalController.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.DevForms.Controls.Common;
using FenraNix.UI.DevForms.Controls.Editors;
using FenraNix.UI.DevForms.Controls.Lists;
using FenraNix.UI.DevForms.Controls.Navigations;
using FenraNix.UI.DevForms.Controls.Panels;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.WinForms.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FenraNix.UI.DevForms
{
    public static class DevFormsStyleController
    {
        #region Instance

        /// <summary>
        /// Set by Initialize; the colour actions read it at once on registration, so registering a
        /// colour-styled control before Initialize hits a null Platform.
        /// </summary>
        private static DevFormsPlatform Platform { get; set; }
        /// <summary>
        /// Its Appearance.FontSizeDelta is the value every CustomRegister action copies, and its
        /// PropertiesChanged event triggers those actions again.
        /// </summary>
        private static StyleController GlobalController { get; set; }

        #endregion

        #region Behavior

        /// <summary>
        /// Delta found at start-up; a non-zero value means the default font is reset once, on the
        /// first delta change.
        /// </summary>
        private static int InitialFontSizeDelta { get; set; }

        internal static void Initialize(DevFormsPlatform platform)
        {
            Platform = platform;
            GlobalController = new StyleController();

            RefreshDefaultFont();

            InitialFontSizeDelta = WinFormsDynamicViewHelper.FontDelta;
            // On the first change after a non-zero start, the default font becomes the platform
            // family at 8.25 pt and the marker is cleared, so later changes skip the reset. For
            // example, start at 2 and change to 3: font reset, marker 0, shared delta 3.
            WinFormsDynamicViewHelper.FontDeltaChanged += (s, e) =>
            {
                if (InitialFontSizeDelta != 0)
                {
                    ChangeDefaultFont(new Font(Platform.DefaultFont.FontFamily, 8.25f));
                    InitialFontSizeDelta = 0;
                }

                GlobalController.Appearance.FontSizeDelta = WinFormsDynamicViewHelper.FontDelta;
            };
        }

        internal static void RefreshDefaultFont()
        {
            // Does nothing until Initialize has set Platform.
            if (Platform != null)
                ChangeDefaultFont(Platform.DefaultFont);
        }

        private static void ChangeDefaultFont(Font newFont)
        {
            // Both DevExpress defaults are set so editors and appearance objects start from the
            // same font.
            DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = newFont;
            AppearanceObject.DefaultFont = newFont;
        }

        #endregion

        #region Register internal

        /// <summary>
        /// A label keeps a colour that was set on it; only a default colour takes the platform font
        /// colour, on registration and on each skin change.
        /// </summary>
        internal static void Register(DvLabelControl control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                if (((ILabelControl)c).Color.IsDefault)
                    c.ForeColor = Platform.DefaultFontColor;
            });
        }

        internal static void Register(DvStaticControl control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                if (((ILabelControl)c).Color.IsDefault)
                {
                    c.ForeColor = Platform.DefaultFontColor;
                    c.BackColor = Platform.DefaultEditorBackColor;
                }
            });
        }

        internal static void Register(DvTextControl control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                if (c.Color.IsDefault)
                    c.ForeColor = Platform.DefaultFontColor;
            });
        }

        /// <summary>
        /// Unlike labels, the lookup edit core is always recoloured, with no check for a colour of
        /// its own.
        /// </summary>
        internal static void Register(DvLookupEditCoreControl control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                c.ForeColor = Platform.DefaultFontColor;
                c.BackColor = Platform.DefaultEditorBackColor;
            });
        }

        internal static void Register(DvDateRangeEditControlCore control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                // Only direct children are recoloured, not the control itself or deeper
                // descendants.
                foreach (System.Windows.Forms.Control cc in c.Controls)
                {
                    cc.ForeColor = Platform.DefaultFontColor;
                    cc.BackColor = Platform.DefaultEditorBackColor;
                }
            });
        }

        #endregion

        #region Register public

        public static void Register(SimpleButton control) => CustomRegister(control, c => c.Appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta);

        internal static void Register(XtraPanel control) => CustomRegister(control, c => c.Appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta);
        internal static void Register(DvGroupPanelControl control) => CustomRegister(control, c =>
        {
            c.Appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
            c.AppearanceCaption.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
        });
        internal static void Register(DvNavTabbedControl control) => CustomRegister(control, c =>
        {
            c.AppearanceButton.Normal.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
            c.AppearanceButton.Hovered.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
            c.AppearanceButton.Pressed.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
        });
        internal static void Register(DvTabbedControl control) => CustomRegister(control, c => c.AppearancePage.Header.FontSizeDelta = GlobalController.Appearance.FontSizeDelta);

        internal static void Register(DvTreeControl control) => CustomRegister(control, c =>
        {
            foreach (AppearanceObject appearance in c.Appearance)
                appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
        });
        internal static void Register(DvGridControl control)
        {
            void ApplyStyles(DvGridControl c)
            {
                // A grid with no main view is skipped; its appearances are set on the next
                // PropertiesChanged after a view exists.
                if (c.MainView == null)
                    return;

                foreach (AppearanceObject appearance in c.MainView.Appearance)
                    appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
            }

            CustomRegister(control, ApplyStyles);
        }

        internal static void Register(DvNavBarControl control) => CustomRegister(control, c =>
        {
            foreach (AppearanceObject appearance in c.Appearance)
                appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta;
        });
        internal static void Register(DvBackstageViewControl control) => CustomRegister(control, c => c.Appearance.FontSizeDelta = GlobalController.Appearance.FontSizeDelta);
        /// <summary>
        /// Empty body: the ribbon gets no style action and no subscription.
        /// </summary>
        internal static void Register(DvRibbonControl control)
        {
        }
        internal static void Register(DvCodeEdit control)
        {
            CustomSkinChangedRegister(control, c =>
            {
                c.ForeColor = Platform.DefaultFontColor;
                c.BackColor = Platform.DefaultEditorBackColor;
            });
        }
        internal static void Register(DvRecentViewControl control)
        {
            CustomSkinChangedRegister(control, c => c.ForeColor = Platform.DefaultFontColor);
        }

        /// <summary>
        /// Plain DevExpress controls take the shared controller directly instead of a copied delta.
        /// </summary>
        public static void Register(BaseControl control) => control.StyleController = GlobalController;

        #endregion

        #region Utils

        /// <summary>
        /// Runs prepare and then applyStyles once, then subscribes at once so that a control
        /// without a handle still follows changes. Unsubscribing works because each delegate built
        /// from the same local function and closure compares equal.
        /// </summary>
        private static void CustomRegister<T>(T control, Action<T> applyStyles, Action<T> prepare = null)
            where T : System.Windows.Forms.Control
        {
            prepare?.Invoke(control);
            applyStyles(control);

            control.HandleCreated += (s, e) =>
            {
                // Removing before adding keeps a single subscription when the handle is created
                // after the first subscription, or is created again.
                GlobalController.PropertiesChanged -= OnCurrentSkinChanged;
                GlobalController.PropertiesChanged += OnCurrentSkinChanged;
            };
            control.HandleDestroyed += (s, e) => GlobalController.PropertiesChanged -= OnCurrentSkinChanged;
            control.Disposed += (s, e) => GlobalController.PropertiesChanged -= OnCurrentSkinChanged;

            GlobalController.PropertiesChanged += OnCurrentSkinChanged;

            void OnCurrentSkinChanged(object sender, EventArgs e) => applyStyles(control);
        }

        private static void CustomSkinChangedRegister<T>(T control, Action<T> applyStyles)
            where T : System.Windows.Forms.Control
        {
            // The style is applied at once, but Synchronize joins the skin-change set only when
            // the handle is created, and HashSet ignores the equal delegate added again by a
            // recreated handle.
            void Synchronize() => applyStyles(control);

            Synchronize();

            control.HandleCreated += (s, e) => s_onSkinChangedActions.Add(Synchronize);
            control.HandleDestroyed += (s, e) => s_onSkinChangedActions.Remove(Synchronize);
            control.Disposed += (s, e) => s_onSkinChangedActions.Remove(Synchronize);
        }

        /// <summary>
        /// One resync action for each registered control that currently has a handle.
        /// </summary>
        private static readonly HashSet<Action> s_onSkinChangedActions = new HashSet<Action>();
        /// <summary>
        /// Runs each action in the set. An action that creates or destroys a registered control's
        /// handle would change the set during the loop, and HashSet enumeration does not allow
        /// that.
        /// </summary>
        internal static void OnCurrentSkinChanged()
        {
            foreach (var a in s_onSkinChangedActions)
                a();
        }

        #endregion
    }
}
