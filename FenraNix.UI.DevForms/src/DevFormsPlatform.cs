/*
 * Sets up the skin-based WinForms platform. OnInitialize activates the skin, applies fonts and
 * colors, initializes the style controllers and installs the context-menu location resolver. The
 * create overrides supply the Dv control manager and factory. Skin changes, whether raised by the
 * shared look-and-feel StyleChanged event or caused by setting CurrentSkinName, funnel into
 * OnCurrentSkinChanged, which refreshes the default font, text color and editor back color and
 * then raises CurrentSkinChanged. A flag shared by that path blocks re-entry while a refresh is
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors.ButtonPanel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.BindingWrappers;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.DevForms.Controls;
using FenraNix.UI.DevForms.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Extensions;
using FenraNix.UI.WinForms.Windows;

namespace FenraNix.UI.DevForms
{
    public class DevFormsPlatform : WinFormsPlatform
    {
        /// <summary>
        /// Set and cleared only inside OnCurrentSkinChanged, where it turns nested calls made
        /// during a refresh into no-ops.
        /// </summary>
        private bool _stylesRefreshing;

        public static DevFormsPlatform Instance
        {
            // Null if no shared WinForms platform exists yet or if it is of another platform type,
            // since the cast uses as.
            get => WinFormsPlatform.Instance as DevFormsPlatform;
        }

        public event EventHandler CurrentSkinChanged;
        public override string Name => "DevForms";

        public string CurrentSkinName
        {
            get
            {
                return DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;
            }
            set
            {
                // Removing before adding means repeated sets do not stack extra subscriptions of
                // the handler. The refresh itself then arrives through StyleChanged when the skin
                // name changes.
                DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= OnCurrentSkinChangedCore;
                DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += OnCurrentSkinChangedCore;

                DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = value;
            }
        }

        /// <summary>
        /// A multicast delegate built up by RegisterCustomControlMenuProvider, which stays null
        /// until the first registration.
        /// </summary>
        internal Func<object, IEnumerable<MenuSourceItem>> CustomControlMenuProvider { get; private set; }

        /// <summary>
        /// Resolves the descriptors of the app's view models; set by the app at start.
        /// </summary>
        public object ModelDescriptorResolver { get; set; }

        /// <summary>
        /// Adds the print entries to the lists' menus. The suite's printing is not part of this
        /// build, so no entry is added.
        /// </summary>
        public void RegisterPrintingMenu()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            RegisterStyles();
            RegisterContextMenuLocationResolver();
        }

        protected override ControlManager CreateControlManager()
        {
            return new DevForms.Controls.DvControlManager();
        }
        protected override ControlFactory CreateControlFactory()
        {
            return new DevFormsControlFactory();
        }

        private void RegisterStyles()
        {
            // The skin is chosen and the skin list pruned before any colors are read, so
            // RefreshStyles reads the active skin.
            TryActivateOfficeSkin();

            // Disable second control style theme
            DevExpress.Skins.SkinManager.DisableFormSkins();

            // The platform font is pushed into the editor settings and AppearanceObject before
            // RefreshStyles, which reads it back from WindowsFormsSettings into DefaultFont.
            DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = DefaultFont;
            AppearanceObject.DefaultFont = DefaultFont;
            RefreshStyles();

            // Init style controllers
            DevFormsStyleController.Initialize(this);

            // Subscribing after the initial refresh means the skin set during setup does not raise
            // CurrentSkinChanged.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += OnCurrentSkinChangedCore;
        }
        private void RefreshStyles()
        {
            // Initial background color for control should not be transparent, because on scrolling draws glitch.

            var skinName = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;
            // If the current name is not in the list, for example a skin removed by
            // TryActivateOfficeSkin, the first registered skin is used instead. Colors come from
            // that skin's Grid part.
            var skin = (DevExpress.Skins.SkinManager.Default.Skins[skinName] ?? DevExpress.Skins.SkinManager.Default.Skins[0]).GetSkin(DevExpress.Skins.SkinProductId.Grid);
            var controlTextColor = skin.Colors.GetColor(DevExpress.Skins.CommonColors.ControlText);
            var editorBackColor = skin.Colors.GetColor(DevExpress.Skins.CommonColors.Window);

            DefaultFont = DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont;
            DefaultFontColor = controlTextColor;
            DefaultEditorBackColor = editorBackColor;

            DevFormsStyleController.OnCurrentSkinChanged();
        }
        private static void TryActivateOfficeSkin()
        {
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = "Office 2016 Colorful";

            var skins = DevExpress.Skins.SkinManager.Default.Skins;
            // Iterating backwards keeps RemoveAt from shifting entries not yet visited. The loop
            // removes every skin whose name contains 2010 or Office 2013, plus the one named
            // exactly Seven Classic.
            for (var i = skins.Count - 1; i >= 0; i--)
            {
                if (skins[i].SkinName.Contains("2010") || skins[i].SkinName.Contains("Office 2013") || skins[i].SkinName == "Seven Classic")
                    skins.RemoveAt(i);
            }
        }

        private void RegisterContextMenuLocationResolver()
        {
            FormContextMenuHelper.ContextMenuLocationResolver = caller =>
            {
                // Only custom header buttons get a location: the bottom-left corner of the
                // button's bounds in its owner's view info, paired with the owner control. A
                // button missing from the view info yields point (0,0), and any other caller gets
                // a default tuple with a null control.
                if (caller is DvCustomHeaderButton chb)
                {
                    var bounds = chb.GetOwner().ViewInfo.Buttons.FirstOrDefault(x => x.Button == chb)?.Bounds;
                    var control = chb.GetOwner().Owner as System.Windows.Forms.Control;
                    var location = bounds.HasValue ? new System.Drawing.Point(bounds.Value.Left, bounds.Value.Bottom) : default(System.Drawing.Point);
                    return (control, location);
                }

                return default;
            };
        }

        internal void OnCurrentSkinChanged()
        {
            if (_stylesRefreshing) // After update style controllers (fonts)
                return;

            _stylesRefreshing = true;
            try
            {
                RefreshStyles();

                CurrentSkinChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                _stylesRefreshing = false;
            }
        }
        private void OnCurrentSkinChangedCore(object sender, EventArgs e)
        {
            OnCurrentSkinChanged();
        }

        protected override void OnDefaultFontChanged()
        {
            // Font changes are passed only to the style controllers; colors are refreshed on skin
            // changes instead.
            DevFormsStyleController.RefreshDefaultFont();
        }

        [Obsolete] // Use RegisterCustomControlMenuResolver for TControl or write in application RegisterCustomControlProvider<MenuSourceItem>
        public void RegisterCustomControlMenuProvider(Func<object, IEnumerable<MenuSourceItem>> controlMenuProvider)
        {
            // Delegate.Combine chains the providers, so each registration adds one more
            // invocation. While the field is still null, the result is just the new delegate.
            CustomControlMenuProvider = (Func<object, IEnumerable<MenuSourceItem>>)Delegate.Combine(CustomControlMenuProvider, controlMenuProvider);
        }

        public static DevFormsPlatform Initialize()
        {
            var instance = new DevFormsPlatform();
            InitializeCore(instance);

            return instance;
        }
    }
}
