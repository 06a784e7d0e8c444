using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Runtime;
using FenraNix.UI.Styles;
using FenraNix.UI.Windows;

namespace FenraNix.UI
{
    /// <summary>
    /// The process-wide UI platform. A platform's Initialize runs OnInitialize, which makes it the
    /// Current one; the platform parts (factory, manager, icons, themes, handlers) are created on
    /// first use through the Create* members the platforms override.
    /// </summary>
    public abstract class UIPlatform
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly List<ControlSettingsResolver> _controlSettingsResolvers = new List<ControlSettingsResolver>();
        private readonly List<Func<object, IEnumerable<UIMenuItem>>> _customControlMenuResolvers = new List<Func<object, IEnumerable<UIMenuItem>>>();
        private ControlFactory _controlFactory;
        private ControlManager _controlManager;
        private UIPlatformIcons _icons;
        private UIThemeManager _themeManager;
        private StyleManager _styleManager;
        private IExceptionHandler _defaultExceptionHandler;
        private IMessageHandler _defaultMessageHandler;
        private bool _defaultMessageHandlerCreated;
        private UIViewResolver _viewResolver;
        private UIViewModelResolver _viewModelResolver;
        private UIModelResolver _modelResolver;

        public static UIPlatform Instance { get; private set; }
        public static UIPlatform Current => Instance;

        public abstract UIPlatformKind Kind { get; }
        public abstract string Name { get; }
        public virtual string SystemName => Environment.OSVersion.Platform.ToString();

        public ILinkResolver DefaultLinkResolver { get; set; }
        public EnumIconCache EnumIconCache { get; } = new EnumIconCache();
        public object DefaultIcon { get; set; }

        public ControlFactory ControlFactory => _controlFactory ?? (_controlFactory = CreateControlFactory());
        public ControlManager ControlManager => _controlManager ?? (_controlManager = CreateControlManager());
        public UIPlatformIcons Icons => _icons ?? (_icons = CreateIcons());
        public UIThemeManager ThemeManager => _themeManager ?? (_themeManager = CreateThemeManager());
        public StyleManager StyleManager => _styleManager ?? (_styleManager = new StyleManager(this));
        public ComponentModel.TypeColumnDescriptorProvider TypeColumnDescriptorProvider { get; } = new ComponentModel.TypeColumnDescriptorProvider();
        public Controls.Lists.DataSourceManager DataSourceManager { get; } = new Controls.Lists.DataSourceManager();
        public UIViewResolver ViewResolver => _viewResolver ?? (_viewResolver = CreateViewResolver());
        public UIViewModelResolver ViewModelResolver => _viewModelResolver ?? (_viewModelResolver = CreateViewModelResolver());
        public UIModelResolver ModelResolver => _modelResolver ?? (_modelResolver = CreateModelResolver());

        public IExceptionHandler DefaultExceptionHandler
        {
            get => _defaultExceptionHandler ?? (_defaultExceptionHandler = CreateDefaultExceptionHandler());
            set => _defaultExceptionHandler = value;
        }
        /// <summary>
        /// May be null: a platform without a default handler shows messages its own way.
        /// </summary>
        public IMessageHandler DefaultMessageHandler
        {
            get
            {
                if (!_defaultMessageHandlerCreated)
                {
                    _defaultMessageHandlerCreated = true;
                    _defaultMessageHandler = CreateDefaultMessageHandler();
                }
                return _defaultMessageHandler;
            }
            set
            {
                _defaultMessageHandlerCreated = true;
                _defaultMessageHandler = value;
            }
        }

        /// <summary>
        /// Makes this platform the current one. Platforms run their own set-up after calling it.
        /// </summary>
        protected virtual void OnInitialize()
        {
            Instance = this;
        }

        #region App context

        /// <summary>
        /// The app context of the calling thread (or circuit); forPost also accepts the context
        /// work may be posted to from a thread that has none of its own.
        /// </summary>
        protected abstract UIAppContext GetCurrentAppContext(bool forPost);
        internal UIAppContext GetCurrentAppContextInternal(bool forPost) => GetCurrentAppContext(forPost);

        /// <summary>
        /// Called where work runs inside the given context, so that the flow sees it as current.
        /// </summary>
        protected virtual void EnsureAppContext(UIAppContext appContext)
        {
        }
        internal void EnsureAppContextInternal(UIAppContext appContext) => EnsureAppContext(appContext);

        #endregion
        #region Services

        public void RegisterService<T>(T service)
        {
            _services[typeof(T)] = service;
        }
        public T GetService<T>() => (T)GetService(typeof(T));
        public virtual object GetService(Type serviceType)
        {
            return _services.TryGetValue(serviceType, out var service) ? service : null;
        }

        #endregion
        #region Custom control menu

        public void RegisterCustomControlMenuResolver<TControl>(Func<TControl, IEnumerable<UIMenuItem>> resolver)
        {
            _customControlMenuResolvers.Add(x => x is TControl c ? resolver(c) : null);
        }
        /// <summary>
        /// The menu items the app added for the control; null when it added none.
        /// </summary>
        public List<UIMenuItem> GetCustomControlMenu(object control)
        {
            var items = _customControlMenuResolvers.Select(x => x(control)).Where(x => x != null).SelectMany(x => x).ToList();
            return items.Count > 0 ? items : null;
        }

        #endregion
        #region Control settings

        /// <summary>
        /// Replaces the resolver of the same kind (list, tree) the model resolver uses.
        /// </summary>
        public void RegisterControlSettingsResolver(ControlSettingsResolver resolver)
        {
            _controlSettingsResolvers.Add(resolver);
        }
        internal T GetControlSettingsResolver<T>() where T : ControlSettingsResolver
        {
            return _controlSettingsResolvers.OfType<T>().LastOrDefault();
        }

        #endregion
        #region Images

        protected virtual string GetResourceImageUrl(UIResourceImage image)
        {
            return null;
        }
        internal string GetResourceImageUrlInternal(UIResourceImage image) => GetResourceImageUrl(image);

        #endregion
        #region Factories

        protected abstract ControlFactory CreateControlFactory();
        protected abstract ControlManager CreateControlManager();
        protected virtual UIPlatformIcons CreateIcons() => new UIPlatformIcons();
        protected virtual UIThemeManager CreateThemeManager() => new UIThemeManager();
        protected virtual IExceptionHandler CreateDefaultExceptionHandler() => new DefaultExceptionHandler();
        protected virtual IMessageHandler CreateDefaultMessageHandler() => null;
        protected internal virtual WindowManager CreateWindowManager() => new WindowManager();
        protected internal virtual DynamicViewSection CreateDynamicViewSection() => new DynamicViewSection();
        protected virtual UIViewResolver CreateViewResolver() => new UIViewResolver();
        protected virtual UIViewBuilder CreateViewBuilder(UIView view, UIViewModelResolverSettings settings) => new UIViewBuilder(view, this, settings);
        protected virtual UIViewModelResolver CreateViewModelResolver() => new UIViewModelResolver();
        protected internal virtual UIModelResolver CreateModelResolver() => new UIModelResolver(this);
        internal UIViewBuilder CreateViewBuilderInternal(UIView view, UIViewModelResolverSettings settings) => CreateViewBuilder(view, settings);

        /// <summary>
        /// Gives the window that shows the view model: a window itself, or the one the view engine
        /// builds for it.
        /// </summary>
        protected internal virtual IWindow CreateWindow(object viewModel, UIWindowOptions options)
        {
            if (viewModel is IWindow window)
                return window;
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            var manager = new DynamicViewManager(null, this, new UIViewModelResolverSettings { IsWindow = true, WindowOptions = options });
            manager.Source = viewModel;
            return manager.Root.Content as IWindow ?? throw new NotSupportedException("No window can be created for " + viewModel.GetType().Name + ".");
        }
        internal IWindow CreateWindowInternal(object viewModel, WindowContainer container)
        {
            var window = CreateWindow(viewModel, container.Options);
            container.Manager = DynamicViewManager.FindByWindow(window);
            return window;
        }

        #endregion
    }

    public enum UIPlatformKind
    {
        WinForms,
        BlazorFormsWebsite
    }

    /// <summary>
    /// Process-wide settings the app sets before the platform starts.
    /// </summary>
    public class UIPlatformSettings
    {
        public static UIPlatformSettings Current { get; } = new UIPlatformSettings();

        /// <summary>
        /// Runs background work (UITaskFactory); null runs it on the thread pool.
        /// </summary>
        public Func<Func<Task>, CancellationToken, Task> TaskFactory { get; set; }
        public string DefaultMenuPage { get; set; }
        public int DefaultDecimalPlaces { get; set; } = 2;
    }
}
