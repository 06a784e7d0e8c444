/*
 * Wraps a ProcedureModel. Stages are rebuilt from the model sorted by Number, and each is run over
 * the rows that ExcelHelper reads. Results collects one entry per message. Row index 0 marks
 * messages about the import as a whole, and other indexes are sheet row numbers. The events let a
 * view refresh at each point of the run, and AddResult appends under a lock on the Results list
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenraNix.UI.Components;
using ImportPlugin.Helpers;
using ImportPlugin.Models;

namespace ImportPlugin.Logic
{
    /// <summary>
    /// Runs a procedure over the rows of a sheet: for each row its active stages in order; a stage's
    /// output value is added to the row as #E{stage number} for the later stages.
    /// </summary>
    public class Procedure
    {
        public ProcedureModel Model { get; }
        public List<Stage> Stages { get; private set; } = new List<Stage>();
        /// <summary>
        /// The results of the runs, in order; the view shows the ones it has not shown yet.
        /// </summary>
        public List<RowResultModel> Results { get; } = new List<RowResultModel>();
        /// <summary>
        /// The number of data rows of the file being imported; null before it is read.
        /// </summary>
        public int? DataWorksheetRowSize { get; private set; }

        public event EventHandler FileLoading;
        public event EventHandler FileLoaded;
        public event EventHandler RowExecuted;
        public event EventHandler Executed;

        public Procedure(ProcedureModel model)
        {
            Model = model;
            Refresh();
        }

        public void Refresh()
        {
            if (Model.Stages == null)
                Model.Stages = new List<StageModel>();
            // Replaces every Stage object, so Stage instances taken before this call are no longer
            // in Stages.
            Stages = Model.Stages.OrderBy(x => x.Number).Select(x => new Stage(x, this)).ToList();
        }

        public void AddStage()
        {
            // The new stage is numbered one past the current count. With three stages, the new one
            // gets number 4, and Refresh sorts it last.
            Model.Stages.Add(new StageModel { Number = Model.Stages.Count + 1 });
            Refresh();
        }

        public Stage GetStage(string stageGuid) => Stages.FirstOrDefault(x => x.Model.StageGuid == stageGuid);

        public void Execute(string fileName, CancellationToken token)
        {
            try
            {
                AddResult(0, DataStateType.Information, "Wczytywanie pliku " + fileName);
                FileLoading?.Invoke(this, EventArgs.Empty);
                var rows = ExcelHelper.ReadRows(fileName);
                // Counts only the non-empty rows that ExcelHelper returned, not the whole sheet.
                DataWorksheetRowSize = rows.Count;
                AddResult(0, DataStateType.Information, $"Wczytano wierszy: {rows.Count}");
                FileLoaded?.Invoke(this, EventArgs.Empty);

                foreach (var row in rows)
                {
                    // Cancellation is checked only between rows. A row that has started always
                    // runs all of its stages.
                    if (token.IsCancellationRequested)
                    {
                        AddResult(0, DataStateType.Warning, "Przerwano import");
                        break;
                    }
                    // ExecuteRow adds the stage outputs to this same dictionary as #E keys.
                    ExecuteRow(row.Key, row.Value);
                    RowExecuted?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside ExecuteRow reach this point, such as an unreadable file.
                // They end the import with one row-0 error. A failure inside a row is recorded
                // there and the loop goes on.
                AddResult(0, DataStateType.Error, ex.Message);
            }
            finally
            {
                // Runs after success, cancellation or an error alike, so the closing message and
                // Executed always follow a run.
                AddResult(0, DataStateType.Information, "Zakończono import");
                Executed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ExecuteRow(int rowIndex, Dictionary<string, object> values)
        {
            foreach (var stage in Stages)
            {
                try
                {
                    // The stage's expression sees the sheet columns plus the #E outputs of the
                    // earlier stages in this row.
                    if (!stage.IsActive(values))
                        continue;
                    // Stage 2's output is stored under "#E2". A sheet column with that name, in
                    // any case, is overwritten.
                    values["#E" + stage.Model.Number] = stage.Execute(values);
                }
                catch (Exception ex)
                {
                    AddResult(rowIndex, DataStateType.Error, $"Etap {stage.Model.Number}: {ex.Message}");
                    // The first failing stage ends the row: later stages are skipped and no
                    // Success entry is added for it.
                    return;
                }
            }
            AddResult(rowIndex, DataStateType.Success, null);
        }

        private void AddResult(int rowIndex, DataStateType status, string message)
        {
            lock (Results)
                Results.Add(new RowResultModel { RowIndex = rowIndex, Status = status, Message = message });
        }
    }
}
