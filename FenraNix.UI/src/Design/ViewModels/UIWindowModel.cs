using FenraNix.UI.Annotations;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Views;

namespace FenraNix.UI.Design.ViewModels
{
    /// <summary>
    /// The visual model of a window: its content, size and type, and the model whose members and
    /// commands it shows (Logic).
    /// </summary>
    public class UIWindowModel
    {
        public UIModel Logic { get; set; }
        public UIVisualModel Content { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// The caption is the model's ToString(), read again when the model reports a change.
        /// </summary>
        public bool CaptionFromModel { get; set; }
        public UIWindowType WindowType { get; set; }
        public UIWindowLayoutAttribute Layout { get; set; }
    }
}
