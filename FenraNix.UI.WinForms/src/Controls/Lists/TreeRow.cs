/*
 * A grid row that carries tree data: depth level, child count, parent row and a collapsed flag.
 * Setting Collapsed only stores the flag, and Visible passes straight through to the base row.
 */
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class TreeRow : DataGridViewRow
    {
        private bool _collapsed = false;

        public int Level { get; set; }
        public int ChildCount { get; set; }
        public TreeRow Parent { get; set; }
        public bool Collapsed
        {
            get => _collapsed;
            set
            {
                _collapsed = value;
            }
        }
        public override bool Visible
        {
            get => base.Visible;
            set => base.Visible = value;
        }
    }
}
