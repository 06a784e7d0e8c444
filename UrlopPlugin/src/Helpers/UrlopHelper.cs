/*
 * Classifies events by comparing their procedure ID with the two procedure IDs in PluginSettings,
 * and classifies stages by whether the event's stage is its procedure's first stage (lowest
 * pe_kolejnosc, then lowest pe_id). A vacation term is stored in DataOd and DataDo; a missing
 * start reads as today and a missing end as the start. Working days are the dates from Monday to
 * Friday, both ends included, with no holidays excluded. Day counts, the overlap check on new
 * requests and the yearly balance all use that same working-day rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.Logic;
using Zalledor.Logic.Controllers.CRM;
using Zalledor.Logic.DTO.CRM;
using UrlopPlugin.Enums;
using UrlopPlugin.Exceptions;

namespace UrlopPlugin.Helpers
{
    /// <summary>
    /// Vacation requests and their cancellations: events of the two procedures set in the plug-in's
    /// settings, for the employee of the event, planning a term (start and end of the vacation).
    /// </summary>
    public static class UrlopHelper
    {
        /// <summary>
        /// Adds an event of the procedure for the logged-in user; returns its ID.
        /// </summary>
        public static int CreateNewAction(int procedureId)
        {
            // Only the cancellation procedure gets the cancellation topic; any other procedure ID
            // gets the request topic.
            var topic = procedureId == PluginSettings.Settings.VacationCancellationProcedureId ? "Wycofanie urlopu" : "Wniosek urlopowy";
            return ControllerService.GetController<ICZdarzenia>().Dodaj(new ZdarzenieNoweDTO { IDProcedury = procedureId, Temat = topic });
        }

        public static eProcedureType GetActionProcedureType(DTZdarzenieRecord zdarzenie)
        {
            var settings = PluginSettings.Settings;
            // Without this check, an event with no procedure would count as a request whenever
            // VacationProcedureId is unset, since two null int? values compare equal.
            if (zdarzenie.IDProcedury == null)
                return eProcedureType.Unknown;
            // The request procedure is checked first, so if both settings name the same procedure
            // its events count as requests.
            if (zdarzenie.IDProcedury == settings.VacationProcedureId)
                return eProcedureType.VacationPropose;
            if (zdarzenie.IDProcedury == settings.VacationCancellationProcedureId)
                return eProcedureType.VacationCancellation;
            return eProcedureType.Unknown;
        }

        public static bool IsActionInVacationProcedures(DTZdarzenieRecord zdarzenie) => GetActionProcedureType(zdarzenie) != eProcedureType.Unknown;

        /// <summary>
        /// The first stage of a procedure is the proposal (of a vacation or of its cancellation),
        /// every later one an acceptance.
        /// </summary>
        public static eProcedureStageType GetStageType(DTZdarzenieRecord zdarzenie)
        {
            var type = GetActionProcedureType(zdarzenie);
            if (type == eProcedureType.Unknown || zdarzenie.IDEtapu == null)
                return eProcedureStageType.Unknown;

            // This is null when the procedure has no stages, and then every stage ID differs from
            // it and yields AcceptStage.
            var firstStage = DbManager.ExecuteScalar<int?>("SELECT pe_id FROM tb_proceduryetapy WHERE pe_idprocedury = {0} ORDER BY pe_kolejnosc, pe_id LIMIT 1", zdarzenie.IDProcedury.Value);
            // With stages of order 1 (ID 7) and order 2 (ID 9), an event at stage 9 counts as an
            // acceptance, whatever the procedure.
            if (zdarzenie.IDEtapu != firstStage)
                return eProcedureStageType.AcceptStage;
            return type == eProcedureType.VacationPropose ? eProcedureStageType.ProposeStage : eProcedureStageType.ProposeCancelStage;
        }

        /// <summary>
        /// The term can be changed until it is accepted.
        /// </summary>
        public static bool CanChangeDates(DTZdarzenieRecord zdarzenie)
        {
            var stage = GetStageType(zdarzenie);
            // Acceptance stages and Unknown return false.
            return stage == eProcedureStageType.ProposeStage || stage == eProcedureStageType.ProposeCancelStage;
        }

        public static DateTime GetVacationStartDateTime(DTZdarzenieRecord zdarzenie) => GetDate(zdarzenie, eZdarzenieUstawienia.RozpoczecieUrlopu) ?? DateTime.Today;

        /// <summary>
        /// With no end stored, the term is the single start day.
        /// </summary>
        public static DateTime GetVacationEndDateTime(DTZdarzenieRecord zdarzenie) => GetDate(zdarzenie, eZdarzenieUstawienia.ZakonczenieUrlopu) ?? GetVacationStartDateTime(zdarzenie);

        /// <summary>
        /// Sets the term of the event (saved with the event); a requested term must not take a working
        /// day of another vacation request of the same employee.
        /// </summary>
        public static void SetVacationDateTime(DTZdarzenieRecord zdarzenie, DateTime start, DateTime end)
        {
            // Only requests are checked for overlaps; a cancellation may take any term.
            if (GetActionProcedureType(zdarzenie) == eProcedureType.VacationPropose)
            {
                // This finds the employee's other events of the same procedure, at any stage,
                // whose stored range touches start..end. Rows with a null date fail the
                // comparisons and are skipped.
                var planned = DbManager.Execute("SELECT zd_dataod, zd_datado FROM tb_zdarzenia WHERE zd_idpracownika = {0} AND zd_idprocedury = {1} AND zd_id <> {2} AND zd_dataod <= {3} AND zd_datado >= {4}",
                    zdarzenie.IDPracownika ?? 0, zdarzenie.IDProcedury.Value, zdarzenie.ID, end, start);
                var taken = planned.SelectMany(x => WorkingDays(x.GetValue<DateTime>("zd_dataod"), x.GetValue<DateTime>("zd_datado")));
                // For a Monday-to-Friday request against another request that runs from its
                // Wednesday to the next Tuesday, the conflict is Wednesday, Thursday and Friday,
                // passed as yyyy-MM-dd strings.
                var days = WorkingDays(start, end).Intersect(taken).Select(x => x.ToString("yyyy-MM-dd")).ToArray();
                if (days.Length > 0)
                    throw new VacationConflictException(days);
            }

            // The dates change only after the check passes, so a conflict leaves the event as it
            // was.
            SetDate(zdarzenie, eZdarzenieUstawienia.RozpoczecieUrlopu, start);
            SetDate(zdarzenie, eZdarzenieUstawienia.ZakonczenieUrlopu, end);
        }

        public static string GenerateWorkingDaysForVacationMessage(DTZdarzenieRecord zdarzenie)
        {
            return $"Dni robocze urlopu: {WorkingDays(GetVacationStartDateTime(zdarzenie), GetVacationEndDateTime(zdarzenie)).Count()}";
        }

        public static string GenerateVacationDaysForCancellationMessage(DTZdarzenieRecord zdarzenie)
        {
            return $"Dni urlopu do wycofania: {WorkingDays(GetVacationStartDateTime(zdarzenie), GetVacationEndDateTime(zdarzenie)).Count()}";
        }

        /// <summary>
        /// The working days of the employee's accepted vacations in the year of the term, less those
        /// of accepted cancellations.
        /// </summary>
        public static string GetVacationDetailMessage(DTZdarzenieRecord zdarzenie)
        {
            var settings = PluginSettings.Settings;
            var year = GetVacationStartDateTime(zdarzenie).Year;
            // An event counts as accepted when its stage is not its procedure's first stage. A
            // missing end is read as the start, and unset procedure settings become 0.
            var accepted = DbManager.Execute("SELECT z.zd_idprocedury, z.zd_dataod, COALESCE(z.zd_datado, z.zd_dataod) AS zd_datado FROM tb_zdarzenia z WHERE z.zd_idpracownika = {0} AND z.zd_idprocedury IN ({1}, {2}) "
                + "AND z.zd_dataod IS NOT NULL AND extract(year FROM z.zd_dataod) = {3} "
                + "AND z.zd_idetapu <> (SELECT pe_id FROM tb_proceduryetapy WHERE pe_idprocedury = z.zd_idprocedury ORDER BY pe_kolejnosc, pe_id LIMIT 1)",
                zdarzenie.IDPracownika ?? 0, settings.VacationProcedureId ?? 0, settings.VacationCancellationProcedureId ?? 0, year);

            var used = 0;
            foreach (var row in accepted)
            {
                var days = WorkingDays(row.GetValue<DateTime>("zd_dataod"), row.GetValue<DateTime>("zd_datado")).Count();
                // Requests add their working days and cancellations subtract them: 10 requested
                // and 3 cancelled give 7.
                used += row.GetValue<int>("zd_idprocedury") == settings.VacationProcedureId ? days : -days;
            }
            return $"Wykorzystany urlop w {year} r.: {used} dni roboczych";
        }

        private static IEnumerable<DateTime> WorkingDays(DateTime start, DateTime end)
        {
            // The time of day is dropped and both ends are included; an end before the start
            // yields no days.
            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    yield return day;
        }

        private static DateTime? GetDate(DTZdarzenieRecord zdarzenie, eZdarzenieUstawienia setting) =>
            setting == eZdarzenieUstawienia.RozpoczecieUrlopu ? zdarzenie.DataOd : zdarzenie.DataDo;

        private static void SetDate(DTZdarzenieRecord zdarzenie, eZdarzenieUstawienia setting, DateTime value)
        {
            if (setting == eZdarzenieUstawienia.RozpoczecieUrlopu)
                zdarzenie.DataOd = value;
            else
                zdarzenie.DataDo = value;
        }
    }
}
