using System;
using System.Windows.Forms;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Client
{
    /// <summary>
    /// An editor of a record reference: the ID of a record of the kind DataSource names. The old
    /// core's record search lists are not here, so the ID is typed in.
    /// </summary>
    public class RecordSearchBox : TextBox
    {
        public eDataType DataSource { get; set; }

        /// <summary>
        /// Null when the box holds no whole number.
        /// </summary>
        public int? RecordID
        {
            get => int.TryParse(Text, out var id) ? id : (int?)null;
            set => Text = value?.ToString() ?? "";
        }

        public event EventHandler RecordIDChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            RecordIDChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
