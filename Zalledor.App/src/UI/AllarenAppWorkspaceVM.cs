/*
 * Models one workspace of the main window: its windows, active window and panel, per-user
 * settings, and saved layout and window list. Its view hooks drive the lifecycle: on creation it
 * restores windows from the state store or the default state reader and, outside reader mode, adds
 * a navigation menu window if none was restored; after creation it raises Loaded once; on
 * destruction it writes state when auto-save is on and saves its settings. State is JSON holding
 * the view type, one entry per window identity and the layout, which is kept in _layout and
 * exchanged through the IStateContainer indexer under WorkspaceLayoutKey. Active-window changes
 * are forwarded to the main window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalledor.App.Commands;
using Zalledor.App.UI.Models;
using Zalledor.Data;
using Zalledor.Settings;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using FenraNix.Collections;
using FenraNix.Collections.ObjectModel;
using ELMEVEX.ComponentModel;
using ELMEVEX.IO;
using ELMEVEX.UI.Desktop.Controls.Panels;
using SettingsContext = ELMEVEX.Settings.SettingsContext;
using Zalledor.App.Windows;

namespace Zalledor.App.UI
{
    [UIViewEvents(OnViewCreating = nameof(OnViewCreating), OnViewCreated = nameof(OnViewCreated), OnViewDestroyed = nameof(OnViewDestroyed))]
    [UIState("StateContainer", false)]
    class AllarenAppWorkspaceVM : AllarenAppWindowElementVM, AppDesktop, IObjectState, ICustomTypeDescriptorProvider, IStateContainer
    {
        /// <summary>
        /// Shared by the UILayoutState attribute on Windows and by the IStateContainer indexer, so
        /// both refer to the same layout slot.
        /// </summary>
        private const string WorkspaceLayoutKey = "WorkspaceLayout";

        #region MainWindow

        public event EventHandler     ActiveWindowChanged;
        public event EventHandler     Loaded;

        public AllarenAppWindowVM       MainWindow                 { get; }

        #endregion

        #region Desktop

        [UIWorkspace(nameof(ActiveWindow), "Id", nameof(ActivePanel), nameof(AppDesktopWindow.IsPanel))]
        [UIControlInstance(nameof(WindowsControl))]
        [UILayoutState(LayoutStateKey = WorkspaceLayoutKey)]
        [UIEditorBinding(nameof(ViewLocked), nameof(ViewLocked))]
        public IList<AllarenAppWorkspaceWindowVM>           Windows                    { get; }
        /// <summary>
        /// After a real change it notifies the main window, which updates native container
        /// activity.
        /// </summary>
        public AllarenAppWorkspaceWindowVM                  ActiveWindow
        {
            get => _activeWindow;
            set
            {
                if (this.SetValue(ref _activeWindow, value, nameof(ActiveWindow)))
                {
                    ActiveWindowChanged?.Invoke(this, EventArgs.Empty);
                    MainWindow.OnActiveWindowChanged();
                }
            }
        }
        public AllarenAppWorkspaceWindowVM                  ActivePanel
        {
            get => _activePanel;
            set => this.SetValue(ref _activePanel, value, nameof(ActivePanel));
        }

        /// <summary>
        /// A null assignment keeps the previous control; SaveState reads its layout.
        /// </summary>
        public object                                     WindowsControl             { get => _windowsControl; set => _windowsControl = value ?? _windowsControl; }

        public bool                                       AutoSaveState              { get; set; }

        #endregion

        #region Properties

        public Guid                        Id                         { get; }
        public bool                        IsActive                   => MainWindow.ActiveDesktop == this;
        public bool                        IsLoaded                   { get; private set; }

        public bool                        ViewLocked                 { get; set; }
        /// <summary>
        /// Returns -1 once Close has removed the workspace.
        /// </summary>
        public int                         Index                      => MainWindow.Desktops.IndexOf(this);
        public DocumentManagerViewType     ViewType                   { get; }
        public SettingsContext             SettingsContext            { get; }
        public IStateContainer             StateContainer             => this;


        /// <summary>
        /// Created on first use and cached. In module mode it is keyed by ModuleWindowId; otherwise
        /// by this workspace's Id.
        /// </summary>
        public IAppWindowsProvider WindowsProvider
        {
            get
            {
                return _windowsProvider ?? (_windowsProvider = MainWindow.ModuleWindowMode
                    ? MainWindow.WindowsProviderFactory.CreateModulWindowsProvider(MainWindow.ModuleWindowId)
                    : MainWindow.WindowsProviderFactory.CreateWindowsProvider(Id));
            }
        }
        /// <summary>
        /// Fetched once per workspace by Id and cached.
        /// </summary>
        public IStateStore                  StateStore         => _stateStore ?? (_stateStore = MainWindow.WindowStateStoreProvider.GetDesktopStore(Id));
        /// <summary>
        /// Not cached and may be null; the callers check for that.
        /// </summary>
        public IStateReader                 DefaultStateReader => AllarenAppDesktopInfo.GetDesktopDefaultStateReader(Id);

        #endregion

        internal AllarenAppWorkspaceVM(AllarenAppWindowVM owner, Guid id, DocumentManagerViewType viewType)
        {
            MainWindow = owner ?? throw new ArgumentNullException(nameof(owner));
            Id = id;
            ViewType = viewType;

            _windows = new WindowCollection(this);
            _windowsProxy = _windows.ToCastList<AllarenAppWorkspaceWindowVM, AppDesktopWindow>();
            Windows = _windows;

            // This first value only serves as the default when ViewLocked is read from settings
            // below.
            ViewLocked = owner.ReaderMode || viewType == DocumentManagerViewType.Widget;
            AutoSaveState = false;

            var settingsContext = SettingOwnerType.Def;
            var settingsOwner = AllarenAppContext.UserID.ToString();
            // When this setting check returns true, settings are stored under the startup user's
            // custom id instead of the current user's id.
            if (AllarenSettings.ZapisUstawienPodUzytykownikaStartowego())
            {
                settingsContext = SettingOwnerType.Custom;
                settingsOwner = AllarenSettings.GetStartupUserCustomId();
            }

            // For example, id X gives the location "X-settings" in the "Desktops" section.
            SettingsContext = new DbSettingsContext(new SettingLocation(String.Empty, "Desktops", id + "-settings", settingsContext, settingsOwner));
            // Module windows always auto-save, and reader mode always locks the view, whatever is
            // stored.
            AutoSaveState = SettingsContext.TryGetValueDefault("AutoSaveState", AutoSaveState) || owner.ModuleWindowMode;
            ViewLocked = owner.ReaderMode || SettingsContext.TryGetValueDefault("ViewLocked", ViewLocked);
        }

        #region Methods

        public void Activate()
        {
            MainWindow.ActiveDesktop = this;
        }
        internal void Close()
        {
            // Windows are cleared before the workspace is removed from the main window's list.
            Windows.Clear();
            MainWindow.Desktops.Remove(this);
        }

        public AppDesktopWindow AddWindow(AppWindowIdentity identity, bool activate)
        {
            AllarenGuard.ArgumentNotNull(identity, nameof(identity));

            // An existing window with the same identity is reused, so the same identity is never
            // added twice.
            var desktopWindow = Windows.FirstOrDefault(x => x.Identity == identity);
            if (desktopWindow == null)
            {
                desktopWindow = new AllarenAppWorkspaceWindowVM(this, identity);
                Windows.Add(desktopWindow);
            }

            if (activate)
            {
                // The workspace is activated before the window so the main window sees the new
                // active window inside the active workspace.
                if (!IsActive)
                    Activate();
                desktopWindow.Activate();
            }

            return desktopWindow;
        }

        void OnLoading()
        {
            // Restore runs only on an empty workspace. The default reader is tried when the store
            // has no state or RestoreState returns false.
            if (Windows.Count == 0)
            {
                var stateLoaded = false;
                StateStore.Read(s => stateLoaded = ((IObjectState)this).RestoreState(s));
                if (!stateLoaded)
                    DefaultStateReader?.Read(s => stateLoaded = ((IObjectState)this).RestoreState(s));
            }

            // Outside reader mode an empty workspace still gets the navigation menu window.
            if (!MainWindow.ReaderMode && Windows.Count == 0)
            {
                var identity = WindowsProvider.GetOrCreateIdentity<NavMenuToolbarDefinition>();
                AddWindow(identity, false);
            }
        }
        void OnLoaded()
        {
            // Loaded fires only the first time.
            if (!IsLoaded)
            {
                IsLoaded = true;
                Loaded?.Invoke(this, EventArgs.Empty);
            }
        }
        void OnUnloaded()
        {
            // State is written only when auto-save is on and the view actually loaded; the
            // settings below are saved in every case.
            if (AutoSaveState && IsLoaded)
                StateStore.Write(((IObjectState)this).SaveState);

            SettingsContext["AutoSaveState"] = AutoSaveState;
            SettingsContext["ViewLocked"] = ViewLocked;
            SettingsContext.Save();
        }

        #endregion

        #region AppDesktop

        IAppMainWindow               AppDesktop.MainWindow     => MainWindow;
        IList<AppDesktopWindow>      AppDesktop.Windows        => _windowsProxy;
        AppDesktopWindow             AppDesktop.ActiveWindow   => ActiveWindow;

        #endregion

        #region State

        event EventHandler           IObjectState.StateChanged { add { } remove { } }
        /// <summary>
        /// Each window is saved with its type, caption, address, id and instance id, so
        /// RestoreState can rebuild a placeholder when the id is no longer known. The layout is
        /// saved only if the control supports layout state.
        /// </summary>
        void                         IObjectState.SaveState(Stream stream)
        {
            AllarenJsonSerializer.ToStream(new DesktopStateModel
            {
                Type = ViewType,
                Windows = Windows.Select(x => new DesktopWindowStateModel
                {
                    Type = x.Identity.Definition.WindowType,
                    Caption = x.Identity.Definition.Caption,
                    Address = x.Identity.Address,
                    Id = x.Identity.Id,
                    InstanceId = x.Identity.InstanceId
                }).ToList(),
                Layout = (WindowsControl as IControlWithLayoutState)?.Layout
            }, stream);
        }
        bool                         IObjectState.RestoreState(Stream stream)
        {
            DesktopStateModel state;
            // Unreadable JSON becomes null, which later yields false after the windows have been
            // cleared.
            try { state = AllarenJsonSerializer.FromStream<DesktopStateModel>(stream); }
            catch { state = null; }

            try
            {
                _windows.SuspendCollectionChanged();
                _windows.Clear();
                // Clearing the list does not reset ActiveWindow, and WindowCollection
                // auto-activates only while it is null.
                ActiveWindow = null;

                if (state != null)
                {
                    var anyAdded = false;

                    if (state?.Windows != null)
                    {
                        foreach (var windowState in state.Windows)
                        {
                            // Known ids are re-added and count toward success. Unknown ids become
                            // placeholder windows built from the saved type, caption, address and
                            // instance id, and do not count.
                            var identity = WindowsProvider.GetById(windowState.Id);
                            if (identity != null)
                            {
                                AddWindow(identity, false);
                                anyAdded = true;
                            }
                            else
                            {
                                identity = new AppWindowIdentity(new MissingWindowDefinition(windowState.Type, windowState.Caption), windowState.Address, windowState.InstanceId);
                                AddWindow(identity, false);
                            }
                        }
                    }
                    if (state.Layout != null && anyAdded)
                    {
                        // A string layout not starting with "<" is parsed as DockLayoutModel JSON,
                        // falling back to the raw value if parsing fails; any other layout is kept
                        // as is.
                        if (state.Layout is string layout && !layout.StartsWith(@"<"))
                        {
                            try
                            {
                                _layout = AllarenJsonSerializer.FromString<DockLayoutModel>(layout);

                            }
                            catch
                            {
                                _layout = state.Layout;
                            }
                        }
                        else
                        {
                            _layout = state.Layout;
                        }
                    }

                    // If only placeholders were restored, they are dropped and false is returned,
                    // so OnLoading falls back to the default state.
                    if (!anyAdded)
                    {
                        _windows.Clear();
                        ActiveWindow = null;
                    }

                    return anyAdded;
                }
            }
            finally
            {
                // Notifications resume even when restore fails partway.
                _windows.ResumeCollectionChanged();
            }

            return false;
        }
        /// <summary>
        /// Restores from the default state when one exists; otherwise the workspace is simply
        /// emptied.
        /// </summary>
        void                         IObjectState.ResetState()
        {
            var stateReader = DefaultStateReader;
            if (stateReader != null)
                stateReader.Read(x => ((IObjectState)this).RestoreState(x));
            else
            {
                Windows.Clear();
                ActiveWindow = null;
            }
        }

        public void OnViewCreating()
        {
            OnLoading();
        }
        public void OnViewCreated()
        {
            OnLoaded();
        }
        public void OnViewDestroyed()
        {
            OnUnloaded();
        }

        #endregion

        #region ICustomTypeDescriptorProvider

        /// <summary>
        /// Sets the Windows property's workspace attribute to widget or tabbed to match this
        /// instance's view type before building the descriptor.
        /// </summary>
        ITypeDescriptor ICustomTypeDescriptorProvider.GetTypeDescriptor()
        {
            var builder = new TypeDescriptorBuilder(GetType(), true, true);
            builder.Properties.First(x => x.Name == nameof(Windows))
                .Attributes.OfType<UIWorkspaceAttribute>().First().ViewType =
                    ViewType == DocumentManagerViewType.Widget ? UIWorkspaceViewType.Widget : UIWorkspaceViewType.Tabbed;

            return builder.Create();
        }

        #endregion

        #region IStateContainer

        object                       IStateContainer.this[string name]
        {
            // Only WorkspaceLayoutKey is stored; other names read null and writes to them are
            // ignored.
            get => name == WorkspaceLayoutKey ? _layout : null;
            set
            {
                if (name == WorkspaceLayoutKey)
                    _layout = value;
            }
        }

        #endregion


        #region Layout

        /// <summary>
        /// Mirrors DesktopCollection: it accepts only windows of this workspace, never duplicates,
        /// and the first insert becomes active while none is.
        /// </summary>
        class WindowCollection : ObservableListCollection<AllarenAppWorkspaceWindowVM>
        {
            AllarenAppWorkspaceVM Owner { get; }
            public WindowCollection(AllarenAppWorkspaceVM manager)
            {
                Owner = manager ?? throw new ArgumentNullException(nameof(manager));
            }

            protected override void OnItemInserting(int index, AllarenAppWorkspaceWindowVM value)
            {
                if (value.Desktop != Owner || Contains(value))
                    throw new ArgumentException();
            }
            protected override void OnItemInserted(int index, AllarenAppWorkspaceWindowVM item)
            {
                if (Owner.ActiveWindow == null)
                    Owner.ActiveWindow = item;
            }
        }

        #endregion


        private ELMEVEX.App.Windows.IAppWindowsProvider          _windowsProvider;
        private IStateStore                 _stateStore;
        /// <summary>
        /// Layout exchanged through the IStateContainer indexer and set by RestoreState.
        /// </summary>
        private object                      _layout;
        private object                      _windowsControl;
        private readonly WindowCollection                    _windows;
        /// <summary>
        /// AppDesktopWindow-typed view of _windows returned by AppDesktop.Windows.
        /// </summary>
        private readonly IList<AppDesktopWindow>             _windowsProxy;
        private AllarenAppWorkspaceWindowVM                    _activeWindow;
        private AllarenAppWorkspaceWindowVM                    _activePanel;
    }
}
