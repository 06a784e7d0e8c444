/*
 * Settings command at order 7 that returns a result opening a window bound to a new test-database
 * settings view model. Its status comes from the base GetStatusForAllarenService helper.
 */
using System;

using Zalledor.Attributes;
using Zalledor.App.Attributes;
using Zalledor.Services.Settings.ViewModels;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    #pragma warning disable CS0618
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    #pragma warning restore CS0618
    internal class ShowTestDatabaseSettingsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        /// <summary>
        /// This caption is a literal string rather than a resource lookup.
        /// </summary>
        public override string Caption => "Baza testowa";
        public override object Image => AllarenIcons.DatabaseSettings;
        public override float Order => 7f;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override IUICommandResult ExecuteWithResult() => UICommand.ShowWindow(new TestDatabaseSettingsViewModel());
    }
}
