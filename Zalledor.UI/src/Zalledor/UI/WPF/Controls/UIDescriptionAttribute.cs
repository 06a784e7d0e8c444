using System;

namespace Zalledor.UI.WPF.Controls
{
    /// <summary>
    /// A description shown with the field of a view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public new string Description { get => DescriptionValue; set => DescriptionValue = value; }
    }
}
