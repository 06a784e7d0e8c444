/*
 * Runs one import procedure against a spreadsheet file and shows the per-row results. Choosing a
 * procedure ID looks up its model in Settings, builds a Procedure logic object and subscribes
 * handlers to its FileLoading, FileLoaded, RowExecuted and Executed events. Those handlers append
 * new results to Messages, advance the progress bar and toggle the loading and executing flags.
 * While work is running, these flags lock the procedure and file fields.
 */
using Zalledor.UI.ViewModels;
using ImportPlugin.Logic;
using ImportPlugin.Models;
using ImportPlugin.UI.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.ViewModels
{
    [UIController(typeof(ImportResultsController))]
    [UIWindowLayout(MinWidth = 800, Width = 800, MinHeight = 600, Height = 600)]
    public class ImportVM : AllarenViewModelBase
    {
        #region Fields

        /// <summary>
        /// Despite its name, this field stores the selected procedure ID, which is a key into
        /// Procedures.
        /// </summary>
        private string _procedureName = null;
        /// <summary>
        /// Together these two flags drive IsExecuting, which disables editing of the procedure and
        /// file fields.
        /// </summary>
        private bool
            fileLoading = false,
            executing = false;

        #endregion
        #region Properties

        internal Procedure ProcedureLogic { get; set; }
        internal CancellationTokenSource ExecuteToken { get; set; } = new CancellationTokenSource();

        public Dictionary<string, string> Procedures { get; private set; }

        [UIList(ShowMenu = false, ShowFind = true, Editable = false, ReadOnly = true, FocusedItemProperty = nameof(MessageFocused))]
        public IList<FileRowResultModel> Messages { get; set; } = new System.Collections.ObjectModel.ObservableCollection<FileRowResultModel>();

        /// <summary>
        /// Maps the selected ID to its display name. An unknown ID yields the default pair, whose
        /// Value is null.
        /// </summary>
        internal string GetProcedureName() =>
            String.IsNullOrEmpty(ProcedureID) ? null
            : Procedures.FirstOrDefault(x => x.Key.Equals(ProcedureID)).Value;

        [UILayout(27), DisplayName("Procedura"), UIDictionary(nameof(Procedures), DisplayMember = "Value", ValueMember = "Key")]
        public string ProcedureID
        {
            get
            {
                return _procedureName;
            }
            set
            {
                // Reinitializes only on a real change, so setting the same value again does not
                // clear Messages. Setting an empty value keeps the previous ProcedureLogic.
                if (_procedureName != value)
                {
                    _procedureName = value;
                    if (!String.IsNullOrEmpty(_procedureName))
                        InitializeProcedure();
                }
            }
        }
        public bool ProcedureNameCanWrite => !IsExecuting();

        [UILayout(45), DisplayName("Dane"), UIFile(Extensions = ".xls, .xlsx")]
        public UIFileSource DataFile { get; set; }
        /// <summary>
        /// A file can be chosen only after a procedure is selected and while nothing is loading or
        /// executing.
        /// </summary>
        public bool DataFileCanWrite => !String.IsNullOrEmpty(ProcedureID) && ProcedureNameCanWrite;

        [UILayout(51), UIProgress]
        public double Progress
        {
            get { return _progress; }
            set
            {
                // A value of 1 or more wraps progress back to 0, so a finished bar resets instead
                // of passing its end.
                if (value >= 1)
                    value = 0;
                _progress = value;
            }
        }
        private double _progress;

        public FileRowResultModel MessageFocused { get; set; }

        public override string ToString() => "Import " + GetProcedureName();

        #endregion
        #region Methods

        public ImportVM()
        {
            RefreshProcedures();
        }

        private void RefreshList(object sender, EventArgs e)
        {
            // Any result refresh marks the view as executing; only the Executed handler clears the
            // flag again.
            executing = true;
            // Only results not yet shown in Messages are appended. For example, with 7 results and
            // 5 messages, the last 2 results are added.
            var newRows = ProcedureLogic.Results.Count - Messages.Count;
            if (newRows > 0)
            {
                var models = ProcedureLogic.Results.Skip(Math.Max(0, ProcedureLogic.Results.Count - newRows)).ToArray();
                foreach (var model in models)
                    Messages.Add(new FileRowResultModel(model));
            }
            MessageFocused = Messages.Last();
            CallAllPropertyChanged();
        }
        private void FileLoading(object sender, EventArgs e)
        {
            fileLoading = true;
            CallAllPropertyChanged();
        }
        private void FileLoaded(object sender, EventArgs e)
        {
            fileLoading = false;
            CallAllPropertyChanged();
        }
        private void Executed(object sender, EventArgs e)
        {
            executing = false;
            CallAllPropertyChanged();
        }
        private void FileLoadingProgress(object sender, EventArgs e)
        {
            // Each FileLoading event advances progress by a quarter.
            Progress += ((double)1) / 4;
        }
        private void RefreshProgress(object sender, EventArgs e)
        {
            Progress = 0;
        }
        private void RowExecutingProgress(object sender, EventArgs e)
        {
            // Without a known, nonzero row count there is no step size, so progress is left
            // unchanged.
            if (ProcedureLogic.DataWorksheetRowSize == null || ProcedureLogic.DataWorksheetRowSize == 0)
                return;

            // Each executed row adds 1/rowCount, and the first row after zero adds double that.
            // For example, 10 rows give 0.2, then 0.1 per row.
            double modifier = ((double)1) / ProcedureLogic.DataWorksheetRowSize.Value;
            if (Progress == 0)
                modifier = 2 * modifier;
            Progress += modifier;
        }

        internal void InitializeProcedure()
        {
            var model = GetModel();
            if (model == null) return;

            ProcedureLogic = new Procedure(model);
            // Messages is cleared so that results from a previously selected procedure do not mix
            // with the new one's.
            Messages.Clear();
            // Handler order within each event matters. On FileLoaded, progress resets before the
            // flag clears and the list refreshes. On Executed, RefreshList sets executing before
            // Executed clears it.
            ProcedureLogic.FileLoading += FileLoadingProgress;
            ProcedureLogic.FileLoading += FileLoading;
            ProcedureLogic.FileLoading += RefreshList;
            ProcedureLogic.FileLoaded += RefreshProgress;
            ProcedureLogic.FileLoaded += FileLoaded;
            ProcedureLogic.FileLoaded += RefreshList;
            ProcedureLogic.RowExecuted += RowExecutingProgress;
            ProcedureLogic.RowExecuted += RefreshList;
            ProcedureLogic.Executed += RefreshList;
            ProcedureLogic.Executed += FileLoaded;
            ProcedureLogic.Executed += Executed;
        }

        internal void RefreshProcedures()
        {
            // IDs must be unique and non-null for ToDictionary, which SetProceduresIdsIfNull in
            // Settings helps with. A null settings list leaves Procedures null.
            Procedures = Settings.Model?.ToDictionary(x => x.ID, y => y.Name);
            // Re-resolves the current selection against the refreshed list. In the constructor no
            // ID is selected yet, so InitializeProcedure returns early.
            InitializeProcedure();
        }

        internal ProcedureModel GetModel()
        {
            if (String.IsNullOrEmpty(ProcedureID)) return null;
            else
            {
                // Matches by ID against the current settings list and returns null when that ID no
                // longer exists there.
                return Settings.Model?.FirstOrDefault(x => x.ID.Equals(ProcedureID));
            }
        }

        internal bool IsExecuting() => fileLoading || executing;

        #endregion
    }
}
