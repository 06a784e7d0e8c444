/*
 * Commands for the main window's active desktop: toggling auto-save and view lock, and saving or
 * restoring its layout. Saving writes the desktop's IObjectState either to its own StateStore,
 * which Restore last reads back, or to a default-state file named after the desktop's Id. Saving
 * as default also requires the base-class check that every window can be shared. Each command
 * reads MainWindow.ActiveDesktop when it runs, so it acts on whichever desktop is active at that
 * moment.
 */
using Zalledor.App.Attributes;
using System;
using System.Linq;
using FenraNix.UI;
using ELMEVEX.App.Windows;
using ELMEVEX.App.Windows.Toolboxes;
using ELMEVEX.ComponentModel;
using ELMEVEX.IO;
using ELMEVEX.UI.Desktop.Controls.Panels;
using Zalledor.UI;
using Zalledor.App.Resources;
using Zalledor.App.Windows;

namespace Zalledor.App.Commands.View.Desktops
{
    [AllarenAppCommandExport]
    internal class AutoSaveDesktopStateCommand: AllarenAppCommandWithAutoRefresh
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => Names.AutoSaveDesktopStateCommand_Caption_Automatyczny_zapis_ukladu;
        /// <summary>
        /// The icon follows the desktop's flag and shows the off state when there is no main window
        /// or no active desktop.
        /// </summary>
        public override object Image => this.MainWindow?.ActiveDesktop?.AutoSaveState == true ? AllarenIcons.SaveAutoOn : AllarenIcons.SaveAutoOff;

        public override float Order => 0;

        #endregion


        #region Methods

        public override void Execute()
        {
            var desktop = this.MainWindow.ActiveDesktop;
            if (desktop != null)
            {
                // Flips the flag and raises a change so the icon is evaluated again. With no
                // active desktop, nothing happens.
                desktop.AutoSaveState = !desktop.AutoSaveState;
                this.OnCommandChanged();
            }
        }

        #endregion
    }

    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class LockDesktopViewCommand: AllarenAppCommandWithAutoRefresh
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => Names.LockDesktopViewCommand_Caption_Blokada_widoku;
        public override object Image => this.MainWindow?.ActiveDesktop?.ViewLocked == true ? AllarenIcons.SheetLock : AllarenIcons.SheetUnlock;

        public override float Order => 0;

        /// <summary>
        /// Absolute status: usable only when the active desktop is a widget desktop.
        /// </summary>
        public override IUICommandStatus Status => UICommandStatus.CreateAbsolute(this.MainWindow?.ActiveDesktop?.ViewType == DocumentManagerViewType.Widget);

        #endregion


        #region Methods

        public override void Execute()
        {
            var desktop = this.MainWindow.ActiveDesktop;
            if (desktop != null)
            {
                // Same toggle pattern as auto-save; the change notification refreshes both the
                // lock icon and the widget-only status.
                desktop.ViewLocked = !desktop.ViewLocked;
                this.OnCommandChanged();
            }
        }

        #endregion
    }

    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class RestoreDefaultDesktopStateCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => Names.RestoreDefaultDesktopStateCommand_Caption_Wczytaj_domyslny_uklad;
        public override object Image => AllarenIcons.SheetLoadStar;

        public override float Order => 5;

        #endregion


        #region Methods

        public override void Execute()
        {
            var desktop = this.MainWindow.ActiveDesktop;
            // When the desktop has a default-state reader, the state it reads is restored into the
            // desktop through IObjectState.
            if (desktop.DefaultStateReader != null)
                desktop.DefaultStateReader.Read(x => ((IObjectState)this.MainWindow.ActiveDesktop).RestoreState(x));
            else
            {
                // Without a default state, every window is removed and only the navigation menu
                // toolbar is added back, leaving a minimal layout.
                desktop.Windows.Clear();
                var identity = desktop.WindowsProvider.GetOrCreateIdentity<NavMenuToolbarDefinition>();
                desktop.AddWindow(identity, false);
            }
        }

        #endregion
    }

    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class RestoreLastDesktopStateCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => Names.RestoreLastDesktopStateCommand_Caption_Wczytaj_ostatnio_zapisany_uklad;
        public override object Image => AllarenIcons.SheetLoad;

        public override float Order => 4;

        #endregion


        #region Methods

        public override void Execute()
        {
            // Reads back the state SaveDesktopStateCommand last wrote to this desktop's
            // StateStore. The store is cast to IStateReader, so it must implement that interface
            // or the cast throws.
            var desktop = this.MainWindow.ActiveDesktop;
            ((IStateReader)desktop.StateStore).Read(x => ((IObjectState)desktop).RestoreState(x));
        }

        #endregion
    }

    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class SaveDesktopStateAsDefaultCommand: SaveDesktopStateCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => Names.SaveDesktopStateAsDefaultCommand_Caption_Zapisz_uklad_jako_domyslny;
        public override object Image => AllarenIcons.SheetSaveStar;

        public override float Order => 2;

        /// <summary>
        /// GetStatusForAllarenDevelopers decides availability regardless of the desktop's content;
        /// the window check happens only when the command runs.
        /// </summary>
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();

        #endregion


        #region Methods

        /// <summary>
        /// Writes the layout as the desktop's default (the file Restore default reads), when every
        /// window on it can be shared with all users.
        /// </summary>
        public override IUICommandResult ExecuteWithResult()
        {
            var desktop = this.MainWindow.ActiveDesktop;
            // Returns a warning result instead of writing when any window has an instance ID of
            // its own.
            if (!this.CanSaveForAllUsers(desktop))
                return UICommand.Message(UIMessageType.Warning, Names.SaveDesktopStateAsDefaultCommand_ExecuteWithResult_Uklad_zawiera_okna_uzytkownika);

            var fileName = AllarenAppDesktopInfo.GetDesktopDefaultStateFileName(desktop.Id);
            // Creates the target folder first so the write has a folder to go into.
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
            new LocalStateStore(fileName).Write(((IObjectState)desktop).SaveState);
            // Success returns no result, unlike the warning path.
            return null;
        }

        #endregion
    }

    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class SaveDesktopStateCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokPulpit;

        public override string Caption => ResourcesClasses.Names.SaveLayout;
        public override object Image => AllarenIcons.SheetSave;

        public override float Order => 1;


        #endregion


        #region Methods

        /// <summary>
        /// Writes the layout to the desktop's own state store, which Restore last reads.
        /// </summary>
        public override void Execute()
        {
            var desktop = this.MainWindow.ActiveDesktop;
            // Unlike saving as default, no window check is made before writing.
            desktop.StateStore.Write(((IObjectState)desktop).SaveState);
        }

        #endregion
    }

    internal abstract class SaveDesktopStateCommandBase: AllarenAppCommand
    {
        #region Methods

        /// <summary>
        /// A window counts as shareable when its identity has an empty instance ID or uses the
        /// desktop's own Id as instance ID; any other value, such as a new Guid, fails. An empty
        /// desktop passes, since All returns true when there are no windows.
        /// </summary>
        protected bool CanSaveForAllUsers(AppDesktop desktop)
        {
            return desktop.Windows.All(x => x.Identity.InstanceId == Guid.Empty || x.Identity.InstanceId == desktop.Id);
        }

        #endregion
    }
}
