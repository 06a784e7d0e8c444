using System;

namespace Zalledor.UI.WPF.Controls
{
    /// <summary>
    /// A description shown with the field of a view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIDescriptionAttribute : Attribute
    {
        public string Description { get; set; }
    }
}
