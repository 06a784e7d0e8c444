/*
 * Commands in the list view group that load, save and configure the layout of a report's list.
 * Each delegates to ListReportManager with the command's ReportInfo. Saving and editing settings
 * require employee permissions; the two load commands have no such check. The orders place save at
 * 0, load from the database at 1, default at 2 and settings at 4.
 */
using Zalledor.Internal.Enums;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using Zalledor.UI.Reports;
using System;

namespace Zalledor.App.Commands.View.Lists
{
    [AllarenAppListReportCommandExport]
    public class LoadDefaultListReportStateCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokLista;

        public override string Caption => Names.LoadDefaultListReportStateCommand_Caption_Wczytaj_domyslny_uklad_listy;
        public override object Image => AllarenIcons.ListDefault;

        public override float Order => 2;

        #endregion


        #region Methods

        /// <summary>
        /// Resets the list to its default layout and returns no result.
        /// </summary>
        public override void Execute() => ListReportManager.LoadDefaultReportControlState(this.ReportInfo);

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class LoadListReportStateFromDbCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokLista;

        public override string Caption => Names.LoadListReportStateFromDbCommand_Caption_Wczytaj_uklad_listy;
        public override object Image => AllarenIcons.ListLoad;

        public override float Order => 1;

        #endregion


        #region Methods

        /// <summary>
        /// Returns whatever result the manager produces, so the command framework can act on it.
        /// </summary>
        public override FenraNix.UI.IUICommandResult ExecuteWithResult() => ListReportManager.LoadReportControlStateFromDb(this.ReportInfo);

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class SaveListReportStateToDbCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokLista;

        public override string Caption => Names.SaveListReportStateToDbCommand_Caption_Zapisz_uklad_listy_jako;
        public override object Image => AllarenIcons.ListSave;

        public override float Order => 0;

        /// <summary>
        /// The status is created from the save-list-report permission check, so users without that
        /// permission cannot use the command.
        /// </summary>
        public override FenraNix.UI.IUICommandStatus Status => FenraNix.UI.UICommandStatus.Create(UserInfo.HasPermission(ePracownikUprawnienie.ePrzUpr__SaveListReport));

        #endregion


        #region Methods

        /// <summary>
        /// The UI layout state is saved first, and only then is the list layout written to the
        /// database, through the callback passed to Then.
        /// </summary>
        public override FenraNix.UI.IUICommandResult ExecuteWithResult() => FenraNix.UI.UICommand.Then(FenraNix.UI.UICommand.SaveLayoutState(), () => ListReportManager.SaveReportControlStateToDb(this.ReportInfo));

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class ShowListReportSettingsCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokLista;

        public override string Caption => Zalledor.ResourcesClasses.Names.ListSettings;
        public override object Image => AllarenIcons.ListSettings;

        public override float Order => 4;

        /// <summary>
        /// Gated by the edit-list-settings permission in the same way that saving is gated.
        /// </summary>
        public override FenraNix.UI.IUICommandStatus Status => FenraNix.UI.UICommandStatus.Create(UserInfo.HasPermission(ePracownikUprawnienie.ePrzUpr__EditListSettings));

        #endregion


        #region Methods

        public override void Execute() => ListReportManager.ShowReportControlSettings(this.ReportInfo);

        #endregion
    }
}
