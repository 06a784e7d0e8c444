/*
 * Implements the main application window or a module window as a view model that owns a list of
 * workspaces and tracks which workspace, and which window inside it, is active. The constructor
 * picks a settings location from the mode, builds the command provider and windows-provider
 * factory, and creates the workspaces through PrepareDesktops. Outside module mode it then
 * initializes both providers, each inside its own new database context. A change of active
 * workspace, or of active window inside one, ends in OnActiveWindowChanged, which tells native
 * view containers about the change and raises ActiveWindowChanged. The nested DesktopCollection
 * accepts only workspaces owned by this window and makes the first inserted one active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.App.Providers;
using Zalledor.App.Windows;
using Zalledor.Data;
using Zalledor.Security;
using Zalledor.Settings;
using Zalledor.Threading;
using Zalledor.UI;
using Zalledor.UI.ViewModels;
using FenraNix.UI.Annotations;
using ELMEVEX.App;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using FenraNix.Collections;
using FenraNix.Collections.ObjectModel;
using ELMEVEX.ComponentModel;
using ELMEVEX.Settings;
using ELMEVEX.UI.Desktop.Controls.Panels;

namespace Zalledor.App.UI
{
    /// <summary>
    /// The UIWindowEvents attribute points the window's closing and closed notifications at
    /// OnClosing and OnClosed below.
    /// </summary>
    [UIWindow(UIWindowType.NonModal)]
    [UIWindowLayout(MinWidth = 800, MinHeight = 600)]
    [UIIcon(IconProperty = "AppMenuIcon")]
    [UIFeatureController(typeof(AllarenAppWindowController))]
    [UIView(ViewInstanceProperty = "WindowInstance")]
    [UIState("SettingsContext", false)]
    [UIWindowEvents(OnClosing = nameof(OnClosing), OnClosed = nameof(OnClosed))]
    class AllarenAppWindowVM : AllarenAppWindowElementVM, ELMEVEX.App.Windows.IAppMainWindow, IViewModelWithPages
    {
        /// <summary>
        /// Raised from OnClosing; a handler that sets Cancel makes OnClosing throw
        /// OperationCanceledException.
        /// </summary>
        public event EventHandler<CancelEventArgs>              Closing;
        public event EventHandler                               Closed;
        public event EventHandler                               ActiveDesktopChanged;
        public event EventHandler                               ActiveWindowChanged;

        #region Properties

        /// <summary>
        /// Created in the constructor from the window mode and saved in OnClosed.
        /// </summary>
        public SettingsContext               SettingsContext           { get; internal set; }

        public bool                      ReaderMode                { get; }
        /// <summary>
        /// The readerMode constructor always passes Guid.Empty, so only the Guid constructor can
        /// produce a module window.
        /// </summary>
        public bool                      ModuleWindowMode          => ModuleWindowId != Guid.Empty;
        public Guid                      ModuleWindowId            { get; }

        public AllarenAppCommandProvider   CommandProvider           { get; }
        public IAppDesktopWindowsProviderFactory  WindowsProviderFactory    { get; }
        public IAppWindowStateStoreProvider WindowStateStoreProvider  { get; internal set; }
        /// <summary>
        /// Starts as the negation of reader mode.
        /// </summary>
        public bool                      SaveRestoreDesktopsState  { get; set; }

        public object                    AppMenuIcon               { get; set; }
        public object                    WindowInstance            { get; set; }
        public string                    Caption                   { get; set; }
        /// <summary>
        /// The developers flag is checked first, so it wins if both flags are set; null when
        /// neither is set, and ToString then drops the suffix.
        /// </summary>
        private string                   CaptionSuffix => AllarenAppContext.IsDevelopersDatabase ? "Developers Database" : (AllarenAppContext.IsTestDatabase ? "Test Database" : null);

        public IList<ELMEVEX.UI.Desktop.WindowService> Services        { get; internal set; } = new List<ELMEVEX.UI.Desktop.WindowService>();

        #endregion
        #region Desktops

        [UIMultiWorkspace(nameof(ActiveDesktop), "Id")]
        public IList<AllarenAppWorkspaceVM>    Desktops                  { get; }
        /// <summary>
        /// Acts only when SetValue reports a real change; the active window is re-evaluated
        /// afterwards because ActiveWindow is read through the active workspace.
        /// </summary>
        public AllarenAppWorkspaceVM           ActiveDesktop
        {
            get => _activeDesktop;
            set
            {
                if (this.SetValue(ref _activeDesktop, value, nameof(ActiveDesktop)))
                {
                    ActiveDesktopChanged?.Invoke(this, EventArgs.Empty);
                    OnActiveWindowChanged();
                }
            }
        }
        /// <summary>
        /// Null whenever no workspace is active.
        /// </summary>
        public AllarenAppWorkspaceWindowVM    ActiveWindow    => ActiveDesktop?.ActiveWindow;

        #endregion

        #region Constructors

        public AllarenAppWindowVM(bool readerMode)
            : this(readerMode, Guid.Empty)
        {
        }
        public AllarenAppWindowVM(Guid moduleWindowId)
            : this(false, moduleWindowId)
        {
        }
        /// <summary>
        /// The settings location depends on the mode; for example, a module id gives the key
        /// "ModuleWindow_" followed by that Guid, while reader mode and normal mode use two fixed
        /// keys.
        /// </summary>
        AllarenAppWindowVM(bool readerMode, Guid moduleWindowId)
        {
            if (moduleWindowId == Guid.Empty)
                SettingsContext = new DbSettingsContext(new SettingLocation(String.Empty, "Windows", readerMode ? "AllarenAppReaderMainWindow" : "AllarenAppMainWindow", SettingOwnerType.Global, null));
            else
                SettingsContext = new DbSettingsContext(new SettingLocation(String.Empty, "Windows", String.Format("ModuleWindow_{0}", moduleWindowId), SettingOwnerType.Global, null));

            ReaderMode = readerMode;
            ModuleWindowId = moduleWindowId;
            SaveRestoreDesktopsState = !readerMode;
            WindowStateStoreProvider = new AllarenAppWindowStateStoreProvider(Guid.Empty, !readerMode);

            // The main window passes null for the contract-name argument; a module window passes
            // its id as a string.
            CommandProvider = new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(moduleWindowId == Guid.Empty ? null : moduleWindowId.ToString()).ToArray(), null);
            WindowsProviderFactory = ApplicationComponentManager.GetDefaultExport<IAppDesktopWindowsProviderFactory>().CreateInstance();

            Desktops = new DesktopCollection(this);
            // This AppDesktop-typed view of Desktops is what IAppMainWindow.Desktops returns.
            _desktops = Desktops.ToCastList<AllarenAppWorkspaceVM, AppDesktop>();

            // Runs before the module-mode return, so module windows also get their single
            // workspace.
            PrepareDesktops();

            // Module windows skip provider initialization.
            if (ModuleWindowMode)
                return;

            AllarenTaskManager.RunWithNewDbContext(() =>
            {
                CommandProvider.InitializeIfNeeded();
            });
            AllarenTaskManager.RunWithNewDbContext(() =>
            {
                ((AppWindowsProviderBase)WindowsProviderFactory.CreateWindowsProvider(AllarenAppDesktopInfo.GetDesktopId())).InitializeIfNeeded();
            });
        }
        void PrepareDesktops()
        {
            var readerMode = ReaderMode;
            var modulMode = ModuleWindowMode;

            // Normal mode creates 5 workspaces, reader or module mode 1; `|` evaluates both bools,
            // with the same result as `||` here.
            var count = readerMode | modulMode ? 1 : 5;
            for (var i = 0; i < count; i++)
            {
                var stateNumber = i;
                var desktopId = AllarenAppDesktopInfo.GetDesktopId(stateNumber, modulMode ? ModuleWindowId : (Guid? )null);
                // Trace: in normal mode indices 0–3 become tabbed workspaces and index 4 a widget
                // workspace. In reader mode the single workspace is a widget. In module mode it is
                // always tabbed. The first insert becomes ActiveDesktop through
                // DesktopCollection.OnItemInserted.
                if ((readerMode || i == count - 1) && !modulMode)
                {
                    AddWidgetDesktop(desktopId);
                }
                else
                {
                    AddDesktop(desktopId);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes every workspace except the target one, then adds the target, as a widget
        /// workspace or a normal one, unless it is open already. Collection notifications are
        /// held back until the switch is done.
        /// </summary>
        public AppDesktop SwitchToSingleDesktop(Guid desktopID, bool widget)
        {
            // Nothing is closed when the target is already active.
            if (ActiveDesktop?.Id == desktopID)
                return ActiveDesktop;

            // Change notifications resume when the scope is disposed, including when an exception
            // is thrown.
            using (((DesktopCollection)Desktops).SuspendCollectionChangedScope())
            {
                // The loop runs backwards because Close removes each workspace from Desktops.
                for (var i = Desktops.Count - 1; i >= 0; i--)
                    if (Desktops[i].Id != desktopID)
                        Desktops[i].Close();

                // A workspace with desktopID that was already open but not active survives the
                // loop and is kept; otherwise it is added, as a widget workspace or a normal one.
                var desktop = (AllarenAppWorkspaceVM)(Desktops.FirstOrDefault(x => x.Id == desktopID) ?? (widget ? AddWidgetDesktop(desktopID) : AddDesktop(desktopID)));
                // Assigned explicitly because the collection auto-activates an insert only while
                // ActiveDesktop is null, and closing workspaces does not clear it here.
                ActiveDesktop = desktop;

                return desktop;
            }
        }
        public AppDesktop AddWidgetDesktop(Guid id)
        {
            return AddDesktop(id, DocumentManagerViewType.Widget);
        }
        public AppDesktop AddDesktop(Guid id)
        {
            return AddDesktop(id, DocumentManagerViewType.Tabbed);
        }
        /// <summary>
        /// Rejects an empty id and any id already present. The new workspace is built with this
        /// window as owner, which DesktopCollection.OnItemInserting requires.
        /// </summary>
        AppDesktop AddDesktop(Guid id, DocumentManagerViewType viewType)
        {
            if (id == Guid.Empty)
                throw new ArgumentException($"Invalid desktop id", nameof(id));
            if (Desktops.Any(x => x.Id == id))
                throw new ArgumentException($"Desktop id is not unique.", nameof(id));

            var result = new AllarenAppWorkspaceVM(this, id, viewType);

            // Insertion runs the collection's ownership check and can make this the active
            // workspace.
            Desktops.Add(result);

            return result;
        }

        public override string ToString()
        {
            // Joins the caption, or the application title when Caption is null, with the suffix;
            // for example Caption "Orders" on a test database gives "Orders - Test Database".
            return AllarenDataHelper.JoinWithoutNullOrEmpty(" - ", Caption ?? AllarenAppInfo.ApplicationTitle, CaptionSuffix);
        }

        #endregion
        #region Events

        /// <summary>
        /// Compares the cached window with the current one, deactivates the old one before
        /// activating the new one, and raises the event only when the window actually changed.
        /// Callers are the ActiveDesktop setter and the workspace's ActiveWindow setter.
        /// </summary>
        internal void OnActiveWindowChanged()
        {
            var activeWindow = ActiveWindow;
            if (_activeWindow != activeWindow)
            {
                if (_activeWindow != null)
                    OnNativeWindowActivityChanged(_activeWindow, false);

                _activeWindow = activeWindow;

                if (_activeWindow != null)
                    OnNativeWindowActivityChanged(_activeWindow, true);

                ActiveWindowChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        void OnNativeWindowActivityChanged(AllarenAppWorkspaceWindowVM activeWindow, bool isActive)
        {
            // Only window content that is a WinForms control can host a native view container.
            if (!(activeWindow?.Content is System.Windows.Forms.Control content))
                return;

            // Looks at the content itself, then only at its direct child controls.
            var nc = (content as Zalledor.UI.Views.Native.NativeViewContainer) ?? content.Controls.OfType<Zalledor.UI.Views.Native.NativeViewContainer>().FirstOrDefault();
            if (nc == null)
                return;

            // Without a created handle the container is skipped.
            if (!nc.IsHandleCreated)
                return;

            nc.OnActiveStatusChanged(isActive);
        }

        #endregion

        #region IMainWindow

        IList<AppDesktop>                  IAppMainWindow.Desktops       => _desktops;
        AppDesktop                         IAppMainWindow.ActiveDesktop  => ActiveDesktop;

        #endregion

        #region IWindow

        [Obsolete("Internal use only. Called by FenraNix.UI.", true)]
        public void OnClosing()
        {
            // Cancellation is reported to the caller by throwing, not through a return value.
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
                throw new OperationCanceledException();
        }
        [Obsolete("Internal use only. Called by FenraNix.UI.", true)]
        public void OnClosed()
        {
            // Settings are saved before Closed subscribers run.
            SettingsContext.Save();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Null when WindowInstance is not an IControl or its control is not a Form.
        /// </summary>
        public System.Windows.Forms.Form                   Form                          => (WindowInstance as FenraNix.UI.Controls.IControl)?.VisualController.Control as System.Windows.Forms.Form;
        public object                                      Target                        => Form;
        public IntPtr                                      Handle                        => Form?.Handle ?? IntPtr.Zero;

        public object                                      Icon                          { get; set; }
        /// <summary>
        /// The first direct child of the form that implements the ribbon interface.
        /// </summary>
        public FenraNix.UI.Controls.Ribbons.IRibbonControl Ribbon                        => Form?.Controls.OfType<FenraNix.UI.Controls.Ribbons.IRibbonControl>().FirstOrDefault();

        public void                                        Show()                        => Form.Show();
        /// <summary>
        /// Does nothing when the ribbon lacks backstage support or there is no ribbon.
        /// </summary>
        public void                                        ShowApplicationButtonContent(object content) => (Ribbon as FenraNix.UI.Controls.Ribbons.IRibbonControlWithBackstageView)?.ShowApplicationButtonContent(content);
        public void                                        HideApplicationButtonContent() => (Ribbon as FenraNix.UI.Controls.Ribbons.IRibbonControlWithBackstageView)?.HideApplicationButtonContent();
        /// <summary>
        /// Any exception from Invoke is swallowed and returns null, the same value as when there is
        /// no form, so callers cannot tell failure from a null result.
        /// </summary>
        public object                                      TryInvoke(Delegate method)
        {
            try
            {
                return Form?.Invoke(method);
            }
            catch
            {
                return null;
            }
        }

        public void                                        Close()                       => AllarenUIManager.CloseWindow(this);
        /// <summary>
        /// Disposing means closing the window through the UI manager.
        /// </summary>
        public void                                        Dispose()                     => Close();


        /// <summary>
        /// Lists only Static window identities from the active workspace's provider, paired with
        /// their group. Groups are indexed by Id, so duplicate group ids make ToDictionary throw,
        /// and an identity whose group is absent gets a null group.
        /// </summary>
        IList<IViewModelPageDefinition> IViewModelWithPages.GetDefinedPages()
        {
            var definedItems = new List<IViewModelPageDefinition>();

            var desktop = ActiveDesktop;
            var windowsProvider = desktop.WindowsProvider;
            var groups = windowsProvider.GetGroups().ToDictionary(x => x.Id);

            foreach (var identity in windowsProvider.GetIdentities())
            {
                if (identity.Definition.WindowType != AppWindowType.Static)
                    continue;

                var group = groups.TryGetValueDefault(identity.Definition.GroupId);
                var item = new DefinedPageInfo(desktop, identity, group);
                definedItems.Add(item);
            }

            return definedItems;
        }

        class DefinedPageInfo : IViewModelPageDefinition
        {
            readonly AllarenAppWorkspaceVM         _desktop;
            readonly AppWindowIdentity           _identity;
            readonly IAppWindowGroup             _group;

            /// <summary>
            /// The "n" format gives 32 hex digits without hyphens.
            /// </summary>
            public string              ID              => _identity.Id.ToString("n");
            public string              GroupCaption    => _group?.Caption;
            /// <summary>
            /// A custom caption on the identity takes precedence over the definition caption.
            /// </summary>
            public string              Caption         => _identity.CustomCaption ?? _identity.Definition.Caption;
            /// <summary>
            /// Definitions that are not Allaren definitions are treated as available.
            /// </summary>
            public bool                CanAccess       => (_identity.Definition as AllarenAppWindowDefinitionBase)?.Available ?? true;
            public PermissionRule      AccessPermission => null;

            public DefinedPageInfo(AllarenAppWorkspaceVM desktop, AppWindowIdentity identity, IAppWindowGroup group)
            {
                _desktop = desktop;
                _identity = identity;
                _group = group;
            }

            /// <summary>
            /// Reuses an existing window with this identity or adds it, then activates both the
            /// workspace and the window.
            /// </summary>
            public void Open()
            {
                _desktop.AddWindow(_identity, true);
            }
        }

        #region Desktop

        class DesktopCollection : ObservableListCollection<AllarenAppWorkspaceVM>
        {
            AllarenAppWindowVM Manager { get; }
            public DesktopCollection(AllarenAppWindowVM manager)
            {
                Manager = manager ?? throw new ArgumentNullException(nameof(manager));
            }

            protected override void OnItemInserting(int index, AllarenAppWorkspaceVM value)
            {
                // Rejects a workspace owned by another main window or one already in the list.
                if (value.MainWindow != Manager || Contains(value))
                    throw new ArgumentException();
            }
            protected override void OnItemInserted(int index, AllarenAppWorkspaceVM item)
            {
                // The first workspace inserted while none is active becomes active.
                if (Manager.ActiveDesktop == null)
                    Manager.ActiveDesktop = item;
            }
        }

        #endregion

        private AllarenAppWorkspaceVM          _activeDesktop;
        /// <summary>
        /// Cast view of Desktops returned by IAppMainWindow.Desktops.
        /// </summary>
        private IList<AppDesktop>            _desktops;
        /// <summary>
        /// Last window reported as active, used by OnActiveWindowChanged to detect changes.
        /// </summary>
        private AllarenAppWorkspaceWindowVM    _activeWindow;
    }
}
