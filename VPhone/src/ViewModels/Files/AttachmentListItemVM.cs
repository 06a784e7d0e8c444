/*
 * One row of an attachment picker showing a file path, a preformatted size and a selection tick.
 * The constructor's isSelected also fixes whether the row is admissible. A row created unselected
 * can never be ticked and is painted gray.
 */
using System;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;

namespace VPhone.ViewModels.Files
{
    public class AttachmentListItemVM : IGridRowStyleProvider
    {
        /// <summary>
        /// Fixed at construction; later changes to IsSelected do not affect it.
        /// </summary>
        readonly bool _isAdmissible;

        [DisplayName("Czy dodawany")]
        [UIListColumn(98)]
        public bool IsSelected { get; set; }

        public bool IsSelectedCanWrite
        {
            // Unticking an admissible row keeps it writable, so the user can tick it again.
            get { return _isAdmissible; }
        }

        [DisplayName("Ścieżka do pliku")]
        [UIListColumn(103, AutoSize = true)]
        public string FileFullName { get; }

        [DisplayName("Rozmiar")]
        [UIListColumn(107, Size = 120, Alignment = UIAlignment.End)]
        public string Size { get; }

        public AttachmentListItemVM(bool isSelected, string fileFullName, string size)
        {
            IsSelected = _isAdmissible = isSelected;
            FileFullName = fileFullName;
            Size = size;
        }

        public override string ToString()
        {
            // Only a file over the size limit reads as over the limit; a file the user unticked
            // still shows its path.
            if (!_isAdmissible)
                return "Przekroczony maksymalny rozmiar";
            else
                return FileFullName;
        }

        public IGridRowStyle GetRowStyle(Int32 rowIndex)
        {
            var result = new GridRowStyle();
            // Admissible rows get a default style, whatever their current tick.
            if (!_isAdmissible)
                result.BackColor = UIColors.Gray;

            return result;
        }
    }
}
