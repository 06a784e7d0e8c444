namespace Zalledor.UI.ComponentModel
{
    /// <summary>
    /// An entry of a dictionary: the stored value and the text shown for it.
    /// </summary>
    public interface IValueWithCaption
    {
        object Value { get; }
        string Caption { get; }
    }
}
