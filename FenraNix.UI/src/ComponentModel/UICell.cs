namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// What a list shows in one cell: the row component and value, and the look a column gives it.
    /// </summary>
    public class UICell
    {
        public object Component { get; }
        public object Value { get; set; }
        public string Caption { get; set; }
        public string DisplayFormat { get; set; }
        public UIFont Font { get; set; }
        public UIColor Color { get; set; }
        public UIColor BackgroundColor { get; set; }
        public UIAlignment? Alignment { get; set; }
        public UIAlignment? VerticalAlignment { get; set; }
        public object Icon { get; set; }
        public object Image { get; set; }
        public string Link { get; set; }

        public UICell(object component, object value)
        {
            Component = component;
            Value = value;
        }
    }
}
