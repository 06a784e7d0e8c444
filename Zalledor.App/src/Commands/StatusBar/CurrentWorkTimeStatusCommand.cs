/*
 * Shows the elapsed time of the user's current work in the status strip and opens that work's
 * record when executed. Refresh rebuilds the caption and hides the entry when no work is running.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.Internal;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.StatusBar
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.CommandStrip)]
    internal class CurrentWorkTimeStatusCommand : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        private string m_caption;
        private IUICommandStatus m_status = UICommandStatus.UnavailableHidden;

        public override Guid GroupId => AllarenAppCommandGroupIds.Status;
        public override string Caption => m_caption;
        public override object Image => null;
        public override float Order => 5;
        public override IUICommandStatus Status => m_status;

        public void Refresh()
        {
            var start = MUserWorkHelper.GetCurrentWorkStartDateTime();
            // DateTime.MinValue means no current work. If the entry is already hidden, the early
            // return keeps every refresh from raising a change.
            if (start == DateTime.MinValue)
            {
                if (!m_status.IsAvailable)
                    return;
                m_caption = null;
                m_status = UICommandStatus.UnavailableHidden;
            }
            else
            {
                var time = DateTime.Now - start;
                // Hours are total hours, so they can exceed 23: 26 h 5 min 7 s formats as 26, 5,
                // 7.
                m_caption = string.Format(Zalledor.App.Resources.Names.CurrentWorkTimeStatusCommand_Refresh_Praca_0_1_2, (int)time.TotalHours, time.Minutes, time.Seconds);
                m_status = UICommandStatus.Available;
            }

            OnCommandChanged();
        }
        public override void Execute()
        {
            var id = MUserWorkHelper.GetCurrentWorkID();
            // An id of zero or below is treated as no current work.
            if (id > 0)
                AllarenUIManager.ShowRecord(new RecordInfo(Internal.Enums.eDataType._PracaCzasozliczarki, id));
        }
    }
}
