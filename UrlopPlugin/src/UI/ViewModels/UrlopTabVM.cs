/*
 * A tab view model that shows the planned vacation start and end of a DTZdarzenie record, a days
 * message and a used-vacation message. Dates are not stored here: each get and set goes through
 * UrlopHelper against the record, and each set refreshes SetDaysMessage. ProcedureType,
 * CanChangeDates and the used-days message are computed once in the constructor and not refreshed
 * afterwards.
 */
using System;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.Data.DT;
using UrlopPlugin.Enums;
using UrlopPlugin.UI.Constrollers;
using UrlopPlugin.Helpers;

namespace UrlopPlugin.UI.ViewModels
{
    [UIWindow(UIWindowType.Tab)]
    [UIController(typeof(UrlopTabController))]
    public class UrlopTabVM : FenraNix.UI.Components.TreeRelationModelBase
    {
        private static string _title = "Urlop";
        public eProcedureType ProcedureType { get; set; }
        private DTZdarzenie Zdarzenie { get; set; }
        /// <summary>
        /// Named by UIAccess on both date properties, so false makes them read-only.
        /// </summary>
        public bool CanChangeDates { get; set; }

        public UrlopTabVM(DTZdarzenie zdarzenie)
        {
            Zdarzenie = zdarzenie;
            ProcedureType = UrlopHelper.GetActionProcedureType(zdarzenie.Record);
            CanChangeDates = UrlopHelper.CanChangeDates(Zdarzenie.Record);

            LoadVacationUsedDaysMessage();
            LoadWorkingDaysForVacationCount();
        }

        [UIGroup]
        [UILayout(37, Row = 1)]
        public string VacationNextDatesGroup { get { return "Planowany termin"; } }

        [UIGroup("VacationNextDatesGroup")]
        [DisplayName("Rozpoczęcie")]
        [UIAccess(CanWriteProperty = "CanChangeDates")]
        [UIDateTime(UIDateTimeType.DateTime)]
        [UILayout(44, Row = 0, Column = 0)]
        public DateTime VacationStart
        {
            get { return UrlopHelper.GetVacationStartDateTime(Zdarzenie.Record); }
            set { SetVacationStart(value); }
        }

        private void SetVacationStart(DateTime value)
        {
            // Keeps the start no later than the end by moving the end first. Example: start 3, end
            // 5, new start 7: VacationEnd is set to 7, which writes 3 to 7, then this line writes
            // 7 to 7; the message reloads twice.
            if(value > VacationEnd)
                VacationEnd  = value;

            UrlopHelper.SetVacationDateTime(Zdarzenie.Record, value, VacationEnd);
            LoadWorkingDaysForVacationCount();
        }

        [UIGroup("VacationNextDatesGroup")]
        [DisplayName("Zakończenie")]
        [UIAccess(CanWriteProperty = "CanChangeDates")]
        [UIDateTime(UIDateTimeType.DateTime)]
        [UILayout(66, Row = 0, Column = 1)]
        public DateTime VacationEnd
        {
            get { return UrlopHelper.GetVacationEndDateTime(Zdarzenie.Record); }
            set { SetVacationEnd(value); }
        }

        private void SetVacationEnd(DateTime value)
        {
            // Mirrors SetVacationStart: an end before the start drags the start back to it.
            if (value < VacationStart)
                VacationStart = value;

            UrlopHelper.SetVacationDateTime(Zdarzenie.Record, VacationStart, value);
            LoadWorkingDaysForVacationCount();
        }

        [UIGroup("VacationNextDatesGroup")]
        [UILayout(84, Row = 1, ColumnSpan = 2)]
        [UIText]
        public string SetDaysMessage { get; set; }

        [UIGroup]
        [UILayout(89, Row = 0)]
        public string VacationUsedGroup { get { return "Wykorzystany urlop"; } }

        [UIGroup("VacationUsedGroup")]  
        [UIText]
        public string VacationDaysUsedMessage { get; set; }

        public override string ToString()
        {
            return _title;
        }

        private void LoadWorkingDaysForVacationCount()
        {
            // Any type other than VacationPropose, Unknown included, gets the cancellation
            // message.
            SetDaysMessage = ProcedureType == eProcedureType.VacationPropose
                ? UrlopHelper.GenerateWorkingDaysForVacationMessage(Zdarzenie.Record)
                : UrlopHelper.GenerateVacationDaysForCancellationMessage(Zdarzenie.Record);
        }

        private void LoadVacationUsedDaysMessage()
        {
            // Only called from the constructor, so date changes do not update it.
            VacationDaysUsedMessage = UrlopHelper.GetVacationDetailMessage(Zdarzenie.Record);
        }
    }
}
