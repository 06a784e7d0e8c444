/*
 * A text box grid column whose cells use GridUniversalColumnCell, with ImageProvider and ImageOnly
 * settings; GridControl.CreateColumn uses it for types that are neither enum nor bool.
 */
using System.Windows.Forms;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public sealed class GridUniversalColumn : DataGridViewTextBoxColumn
    {
        #region Properties

        public IImageProvider ImageProvider { get; set; }
        public bool ImageOnly { get; set; }

        #endregion

        public GridUniversalColumn()
        {
            CellTemplate = new GridUniversalColumnCell();
        }
    }
}
