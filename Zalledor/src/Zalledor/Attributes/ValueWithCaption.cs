using Zalledor.UI.ComponentModel;

namespace Zalledor.Attributes
{
    /// <summary>
    /// An entry of a dictionary list: the stored value and the text shown for it.
    /// </summary>
    public class ValueWithCaption : IValueWithCaption
    {
        public object Value { get; }
        public string Caption { get; }

        public ValueWithCaption(object value, string caption)
        {
            Value = value;
            Caption = caption;
        }

        public override string ToString() => Caption;
    }
}
