/*
 * Exercises the vacation plug-in on the plug-ins test database. It covers events created from two
 * fresh procedures, the vacation tab of the event window, the used-days count and overlap check,
 * and the settings dialog link. Each test instance inserts its own propose and cancel procedures,
 * then points PluginSettings at them, so tests do not share procedure ids.
 */
using System;
using UrlopPlugin;
using UrlopPlugin.Enums;
using static UrlopPlugin.Helpers.UrlopHelper;
using UrlopPlugin.Settings;
using UrlopPlugin.UI.ViewModels;
using Xunit;
using static Zalledor.ApplicationComponentManager;
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;
using Zalledor.UI.Native;

namespace Zalledor.Plugins.Tests
{
    [Collection("Plugins database")]
    public class VacationTests
    {
        private const string EventWindow = "0C985D2A-B6B9-4177-A9AD-37F99A90EEAF";
        /// <summary>
        /// Field initializers run before the constructor body, so both procedures exist when
        /// PluginSettings is assigned. xUnit creates a new instance for each test, so every test
        /// inserts two new procedures.
        /// </summary>
        private readonly int m_propose = Procedure(), m_cancel = Procedure();

        public VacationTests()
        {
            CoreControllers.Ensure();
            PluginSettings.Settings = new PluginSettings { VacationProcedureId = m_propose, VacationCancellationProcedureId = m_cancel };
        }

        /// <summary>
        /// A single statement inserts a procedure named 'U'. The second data-modifying CTE then
        /// adds stages ordered 1 and 2 through generate_series, and the new pr_id is returned.
        /// PostgreSQL runs the stage insert even though the final SELECT reads only p.
        /// </summary>
        private static int Procedure() => DbManager.ExecuteScalar<int>("WITH p AS (INSERT INTO tb_procedury (pr_nazwa) VALUES ('U') RETURNING pr_id), "
            + "e AS (INSERT INTO tb_proceduryetapy (pe_idprocedury, pe_kolejnosc) SELECT pr_id, k FROM p, generate_series(1, 2) k) SELECT pr_id FROM p");

        private static DTZdarzenie Ev(int id) => DTManager.Default.GetDTByType<DTZdarzenie>(id);
        /// <summary>
        /// CreateNewAction returns the new event's id, which is then loaded back as a DTZdarzenie.
        /// </summary>
        private static DTZdarzenie New(int procedure) => Ev(CreateNewAction(procedure));

        [Fact]
        public void NewRequestAndCancellation()
        {
            var r = New(m_propose).Record;
            var c = New(m_cancel).Record;
            // The tuples compare all values at once. A propose event starts in ProposeStage with
            // changeable dates, and a cancellation event starts in ProposeCancelStage.
            Assert.Equal(("Wniosek urlopowy", eProcedureType.VacationPropose, eProcedureStageType.ProposeStage, true), (r.Temat, GetActionProcedureType(r), GetStageType(r), CanChangeDates(r)));
            Assert.Equal(("Wycofanie urlopu", eProcedureType.VacationCancellation, eProcedureStageType.ProposeCancelStage), (c.Temat, GetActionProcedureType(c), GetStageType(c)));
        }

        [Fact]
        public void UrlopTab_OnVacations_KeepsTheTermInOrder()
        {
            // Assert.Single requires exactly one layout provider and one page provider registered
            // for this window key.
            var layout = Assert.Single(GetExports<INativePageLayoutProvider>(EventWindow)).Instance;
            var page = ((INativePageAppendProviderWithGuid)Assert.Single(GetExports<INativePageAppendProvider>(EventWindow)).Instance).PageGuid(null).ToString();
            // An event row inserted with defaults belongs to no vacation procedure, so the tab is
            // hidden. An event from the propose procedure shows it.
            Assert.True(layout.NativPageInHideMode(Ev(DbManager.ExecuteScalar<int>("INSERT INTO tb_zdarzenia DEFAULT VALUES RETURNING zd_id")), page));
            var taken = New(m_propose);
            Assert.False(layout.NativPageInHideMode(taken, page));

            // With only the start set, the end equals the start. 7 July 2031 is a Monday, so that
            // is 1 working day.
            var tab = new UrlopTabVM(taken) { VacationStart = new DateTime(2031, 7, 7) };
            Assert.Equal((new DateTime(2031, 7, 7), "Dni robocze urlopu: 1"), (tab.VacationEnd, tab.SetDaysMessage));
            // Monday 7 to Sunday 13 July 2031 holds five weekdays, hence 5.
            tab.VacationEnd = new DateTime(2031, 7, 13);
            Assert.Equal("Dni robocze urlopu: 5", tab.SetDaysMessage);
            // After moving the event to its next stage and committing it, a fresh tab counts those
            // 5 days as used in 2031.
            taken.Record.IDEtapu++;
            taken.Commit();
            Assert.Equal("Wykorzystany urlop w 2031 r.: 5 dni roboczych", new UrlopTabVM(taken).VacationDaysUsedMessage);

            var next = new UrlopTabVM(New(m_propose)) { VacationStart = new DateTime(2031, 7, 3) };
            // A request from Thursday 3 July to 8 July overlaps the committed 7 to 13 July leave.
            // Setting the end throws, and the message ends with the overlapping dates 7 and 8
            // July.
            Assert.EndsWith("2031-07-07,2031-07-08", Assert.ThrowsAny<Exception>(() => next.VacationEnd = new DateTime(2031, 7, 8)).Message);
        }

        [Fact]
        public void SettingsLink_OpensTheProceduresDialog()
        {
            // The settings tree text must hold the path-to-link entry. The dialog key in the link
            // must match exactly one exported ILegacyModeDialog.
            Assert.Contains("CRM/Urlopy/Ustawienia procedur=allaren://dialog/81A825F5-BF85-430B-A169-1C15065E0279", SettingsTree.Fill());
            Assert.Single(GetExports<ILegacyModeDialog>("81A825F5-BF85-430B-A169-1C15065E0279"));
            var model = PluginSettings.Settings;
            Assert.Contains(model.Procedures, x => x.ID == m_cancel);
            // The cancellation id is cleared and applied through the controller. The stored
            // settings then read it back as null.
            model.VacationCancellationProcedureId = null;
            new SettingsController().Apply(model);
            Assert.Null(PluginSettings.Settings.VacationCancellationProcedureId);
        }
    }
}
