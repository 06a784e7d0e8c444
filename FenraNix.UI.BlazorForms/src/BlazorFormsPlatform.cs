/*
 * Provides the browser platform base. A derived platform passes itself and a startup action to
 * InitializeCore, which stores the action, runs OnInitialize to install the theme, the clipboard
 * service and the image hooks, and only then publishes the static Instance. The factory overrides
 * supply the Blazor window, control, resolver and section types. BlazorFormsApp reads Instance to
 * create its app context, and that context runs the stored startup action from Start.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Design;
using FenraNix.UI.BlazorForms.Runtime;
using FenraNix.UI.BlazorForms.Services;
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Controls;
using FenraNix.UI.Design;
using FenraNix.UI.Runtime;
using FenraNix.UI.Services;
using FenraNix.UI.Styles;
using FenraNix.UI.Windows;

namespace FenraNix.UI.BlazorForms
{
    /// <summary>
    /// Abstract platform that must be initialized once through InitializeCore before any component
    /// starts.
    /// </summary>
    public abstract class BlazorFormsPlatform : UIPlatform
    {
        /// <summary>
        /// Set only by InitializeCore, before OnInitialize runs. GetStartupAction hands it back
        /// unchanged to BlazorFormsAppContext.Start, which calls it without awaiting.
        /// </summary>
        private Func<CancellationToken, Task> _startupAction;

        /// <summary>
        /// BlazorFormsApp calls this in OnInitialized only while it has no context, so each app
        /// component gets its own context from one shared platform.
        /// </summary>
        internal abstract BlazorFormsAppContext InitializeAppContext();

        public static bool IsInitialized => Instance != null;
        /// <summary>
        /// Hides the base Instance with the typed platform. Only InitializeCore sets it, so
        /// IsInitialized turns true at most once per process.
        /// </summary>
        public static new BlazorFormsPlatform Instance { get; private set; }

        public override UIPlatformKind Kind => UIPlatformKind.BlazorFormsWebsite;
        /// <summary>
        /// Empty system name.
        /// </summary>
        public override string SystemName => "";
        public override string Name => "BlazorForms";

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Platform-wide image hooks are replaced: no type counts as an image, and
            // embedded-resource lookups return null.
            UIPlatformUtils.IsImageType = (type) => false;
            UIPlatformUtils.GetImageFromEmbeddedResource = (assembly, name) => null;

            base.ThemeManager.RegisterTheme(new BasicTheme());
            base.RegisterService<IClipboardService>(new ClipboardService());
        }
        internal Func<CancellationToken, Task> GetStartupAction()
        {
            return _startupAction;
        }

        protected internal override WindowManager CreateWindowManager()
        {
            return new BlazorWindowManager();
        }
        protected override ControlManager CreateControlManager()
        {
            return new BlazorFormsControlManager();
        }
        protected override ControlFactory CreateControlFactory()
        {
            return new BlazorFormsControlFactory();
        }
        protected override IMessageHandler CreateDefaultMessageHandler()
        {
            return null;
        }
        protected override UIViewModelResolver CreateViewModelResolver()
        {
            return new BlazorFormsViewModelResolver();
        }
        protected override UIViewResolver CreateViewResolver()
        {
            return new BlazorFormsViewResolver();
        }
        protected internal override UIModelResolver CreateModelResolver()
        {
            return new BlazorFormsModelResolver(this);
        }
        protected internal override DynamicViewSection CreateDynamicViewSection()
        {
            return new BlazorFormsDynamicViewSection();
        }

        /// <summary>
        /// May be called only once per process; a second call throws even when the platform
        /// instance differs.
        /// </summary>
        protected static void InitializeCore(BlazorFormsPlatform platform, Func<CancellationToken, Task> startupAction)
        {
            if (platform == null)
                throw new ArgumentNullException(nameof(platform));
            if (startupAction == null)
                throw new ArgumentNullException(nameof(startupAction));

            // This check runs after the argument checks, so null arguments still throw
            // ArgumentNullException after initialization.
            if (IsInitialized)
                throw new InvalidOperationException("BlazorFormsPlatform has already been initialized.");

            // If OnInitialize throws, the action stays on this platform but Instance remains null,
            // so a later call with the same platform passes the IsInitialized check again.
            platform._startupAction = startupAction;
            // Instance is set only after OnInitialize succeeds, so a failed initialization leaves
            // IsInitialized false.
            platform.OnInitialize();
            Instance = platform;
        }
    }
}
