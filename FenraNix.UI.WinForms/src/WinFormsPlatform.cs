/*
 * Sets up and runs the WinForms implementation of the UI platform. Initialize builds the platform,
 * runs OnInitialize on the calling STA thread, and only then publishes it as the static Instance.
 * OnInitialize sets visual styles, the default font and colours, image and icon hooks, and the
 * first app context. The Create methods return the WinForms versions of the framework's managers,
 * factories and resolvers, and Run keeps a message loop going until an asynchronous action
 * finishes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Drawing;
using FenraNix.UI.Runtime;
using FenraNix.UI.Services;
using FenraNix.UI.Styles;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Design;
using FenraNix.UI.WinForms.Design.Controls;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.UI.WinForms.Resources;
using FenraNix.UI.WinForms.Runtime;
using FenraNix.UI.WinForms.Services;
using FenraNix.UI.WinForms.Styles;

namespace FenraNix.UI.WinForms
{
    public class WinFormsPlatform : UIPlatform
    {
        private Font _defaultFont;
        private Color _defaultFontColor;

        /// <summary>
        /// True once InitializeCore has finished; a second initialization then throws.
        /// </summary>
        public static bool IsInitialized => Instance != null;
        public static WinFormsPlatform Instance { get; private set; }
        /// <summary>
        /// OnInitialize sets this to false on both of its paths.
        /// </summary>
        internal static bool IsHighDpiMode { get; private set; }

        public override UIPlatformKind Kind => UIPlatformKind.WinForms;
        public override string SystemName => "Windows";
        public override string Name => "WinForms";

        public Color DefaultFontColor
        {
            get => _defaultFontColor;
            // Pushes the colour to StyleManager, through its ARGB value, only when it changes.
            set
            {
                if (_defaultFontColor != value)
                {
                    _defaultFontColor = value;
                    StyleManager.DefaultColor = UIColor.FromArgb(value.ToArgb());
                }
            }
        }

        public Font DefaultFont
        {
            get => _defaultFont;
            // On a change, rebuilds StyleManager's default font from the name, size and bold flag,
            // so italic and other styles are dropped, then calls OnDefaultFontChanged. The value
            // must not be null once a font is set, since its Name is read.
            set
            {
                if (!Equals(_defaultFont, value))
                {
                    _defaultFont = value;
                    StyleManager.DefaultFont = new UIFont(value.Name, value.Size, value.Bold ? UIFontWeight.Bold : UIFontWeight.Normal);
                    OnDefaultFontChanged();
                }
            }
        }
        public Color DefaultEditorBackColor { get; set; }
        public new WinFormsPlatformIcons Icons => (WinFormsPlatformIcons)base.Icons;

        /// <summary>
        /// Registers the list and tree settings resolvers at construction, before OnInitialize
        /// runs.
        /// </summary>
        public WinFormsPlatform()
        {
            RegisterControlSettingsResolver(new WinFormsListControlSettingsResolver());
            RegisterControlSettingsResolver(new WinFormsTreeControlSettingsResolver());
        }

        protected override void OnInitialize()
        {
            // Must run on an STA thread, which also becomes the thread of the app context created
            // below.
            var thread = Thread.CurrentThread;
            if (thread.GetApartmentState() != ApartmentState.STA)
                throw new InvalidOperationException("WinFormsPlatform has to be initialized on STA thread.");

            base.OnInitialize();


            // SetCompatibleTextRenderingDefault throws once a window has been created, so failures
            // here are swallowed and initialization continues.
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                IsHighDpiMode = false;
            }
            catch
            {
                IsHighDpiMode = false;
            }

            DefaultFont = new Font("Tahoma", 8.25f);
            DefaultFontColor = Color.FromArgb(33, 37, 41);
            DefaultEditorBackColor = Color.White;

            // Sets process-wide static hooks: image types are those assignable to Image, and
            // embedded resources are decoded with Image.FromStream.
            UIPlatformUtils.IsImageType = x => typeof(Image).IsAssignableFrom(x);
            UIPlatformUtils.GetImageFromEmbeddedResource = (assembly, name) => Image.FromStream(assembly.GetManifestResourceStream(name));
            FontIconItem.NativeImageProvide = x => new WinFormsFontIcon(x.IconSet, x.Character);
            TypeDescriptorProvider.Default = new WinFormsModelDescriptorProvider();
            RegisterService<IClipboardService>(new ClipboardService());

            // Runs last, so the context sees the defaults set above. If no context exists yet,
            // this one also becomes the main context.
            WinFormsAppContext.InitializeAppContext(this, thread);
        }

        protected override UIAppContext GetCurrentAppContext(bool forPost)
        {
            return WinFormsAppContext.GetCurrentAppContext(forPost);
        }
        protected override ControlManager CreateControlManager()
        {
            return WinFormsControlManager.Default;
        }
        protected override ControlFactory CreateControlFactory()
        {
            return new WinFormsControlFactory();
        }
        protected override UIPlatformIcons CreateIcons()
        {
            return new WinFormsPlatformIcons();
        }
        protected override UIThemeManager CreateThemeManager()
        {
            return new WinFormsThemeManager();
        }
        protected override IExceptionHandler CreateDefaultExceptionHandler()
        {
            return new WinFormsDefaultExceptionHandler();
        }
        protected override IMessageHandler CreateDefaultMessageHandler()
        {
            return new DefaultMessageHandler();
        }
        protected internal override DynamicViewSection CreateDynamicViewSection()
        {
            return new WinFormsDynamicViewSection();
        }
        protected override UIViewResolver CreateViewResolver()
        {
            return new WinFormsViewResolver();
        }
        protected internal override UIModelResolver CreateModelResolver()
        {
            return new WinFormsModelResolver(this);
        }
        protected override UIViewBuilder CreateViewBuilder(UIView view, UIViewModelResolverSettings settings)
        {
            return new WinFormsViewBuilder(view, this, settings);
        }

        public static WinFormsPlatform Initialize()
        {
            var platform = new WinFormsPlatform();
            InitializeCore(platform);
            return platform;
        }

        /// <summary>
        /// Instance is assigned only after OnInitialize returns, so if OnInitialize throws, the
        /// platform stays uninitialized.
        /// </summary>
        protected static void InitializeCore(WinFormsPlatform platform)
        {
            if (IsInitialized)
                throw new InvalidOperationException("WinFormsPlatform has already been initialized.");

            platform.OnInitialize();
            Instance = platform;
        }

        public static void Run(Func<CancellationToken, Task> action)
        {
            // The action always receives CancellationToken.None.
            Run(() => action(CancellationToken.None));
        }
        public static void Run(Func<Task> action)
        {
            var context = new ApplicationContext();
            // The message loop exits when the task finishes, whether it completes, faults or is
            // cancelled; the exit is posted to the loop's own thread (Mono's loop does not end from
            // another). Exceptions from it are not observed here.
            var ui = UIAppContext.Current;
            // The synchronous part of action() runs before Application.Run starts. Continuations
            // posted to this thread wait in the message queue until the loop begins.
            action().ContinueWith(x => ui.Post(context.ExitThread));
            Application.Run(context);
        }
        /// <summary>
        /// Called from the DefaultFont setter after StyleManager has the new font; the base does
        /// nothing.
        /// </summary>
        protected virtual void OnDefaultFontChanged()
        {
        }
    }
}
