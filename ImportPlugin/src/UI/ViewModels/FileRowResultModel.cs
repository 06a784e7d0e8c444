/*
 * One row of the import result list, holding a source file row number, a status and a message. The
 * status also picks the color used for the status and message columns.
 */
using ImportPlugin.Models;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Drawing;

namespace ImportPlugin.UI.ViewModels
{
    public class FileRowResultModel
    {
        #region Properties

        [UIListColumn(10, Alignment = UIAlignment.End), DisplayName("Wiersz pliku")]
        public int? FileRowId
        {
            get => _fileRowId;
            set => _fileRowId = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _fileRowId = null;

        [UIListColumn(14, Alignment = UIAlignment.End), DisplayName("Status")]
        public DataStateType Status { get; set; }

        public UIColor StatusColor => GetColor();

        [UIListColumn(19, AutoSize = true), DisplayName("Komunikat")]
        public string Message { get; set; }

        public UIColor MessageColor => GetColor();

        #endregion
        #region Methods

        public FileRowResultModel() { }
        public FileRowResultModel(RowResultModel model)
        {
            // A row index of zero or below leaves FileRowId null, so that column stays blank.
            if (model.RowIndex > 0)
                FileRowId = model.RowIndex;
            Status = model.Status;
            // A successful row without its own message gets a generated text naming the row. For
            // example, RowIndex 5 puts 5 in the text, while RowIndex 0 leaves the number empty
            // because FileRowId is null.
            if (Status == DataStateType.Success && String.IsNullOrEmpty(model.Message))
                Message = String.Format("Wykonano wiersz {0}", FileRowId);
            else
                Message = model.Message;
        }

        /// <summary>
        /// Error maps to the danger color and Warning to the warning color; every other status,
        /// including Success, maps to green.
        /// </summary>
        private UIColor GetColor()
        {
            if (Status == DataStateType.Error)
                return UIColors.Danger;
            else
            if (Status == DataStateType.Warning)
                return UIColors.Warning;
            else
                return UIColors.Green;
        }

        #endregion
    }
}
