/*
 * Editor contracts. Most of them combine IEditControl, which supplies a Value and ValueChanged,
 * with IControlWithReadOnly, and add only the settings that belong to their kind of value, such as
 * bounds, a filter or line counts. Several declare nothing and act as markers that a control opts
 * into by implementing them. Platform code finds a capability by testing the control's type, so
 * what an interface inherits decides which tests it passes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Editors
{
    public interface IBufferedEditControl
    {
        void CompleteChanges();
    }
    public interface ICheckEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface IColorEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface IComboBoxEditControl : IEditControl, IControlWithReadOnly
    {
        object DataSource { get; set; }
        string DisplayMember { get; set; }
        string ValueMember { get; set; }
        bool AllowNull { get; set; }
    }
    /// <summary>
    /// Empty marker, like the three interfaces after it; a control declares the capability by
    /// implementing it.
    /// </summary>
    public interface IControlWithBackground
    {
    }
    public interface IControlWithColor
    {
    }
    public interface IControlWithDataStateColor
    {
    }
    public interface IControlWithFont
    {
    }
    public interface IDateEditControl : IEditControl, IControlWithReadOnly
    {
        DateTime Minimum { get; set; }
        DateTime Maximum { get; set; }
    }
    /// <summary>
    /// Adds no members, so a date-time editor is set through the Minimum and Maximum it inherits,
    /// and it passes any test for IDateEditControl.
    /// </summary>
    public interface IDateTimeEditControl : IDateEditControl
    {
    }
    /// <summary>
    /// Declares its own bounds instead of deriving from IDateEditControl, so a check for
    /// IDateEditControl never matches a range editor.
    /// </summary>
    public interface IDateTimeRangeEditControl : IEditControl, IControlWithReadOnly
    {
        DateTime Minimum { get; set; }
        DateTime Maximum { get; set; }
    }
    public interface IDirectoryEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface IFileEditControl : IEditControl, IControlWithReadOnly
    {
        /// <summary>
        /// The extensions the picker lists (".xls, .xlsx"); null lists every file.
        /// </summary>
        string Filter { get; set; }
    }
    public interface IImageEditControl
    {
    }
    public interface ILookupEditControl
    {
    }
    /// <summary>
    /// Derives from IVisualControl rather than IEditControl, so it has no Value or ValueChanged;
    /// text changes are reported only through TextChanged.
    /// </summary>
    public interface ILookupEditCoreControl : IVisualControl, IControlWithReadOnly
    {
        event EventHandler TextChanged;
    }
    /// <summary>
    /// Bounds and Increment are decimal, so the step and the limits keep exact decimal values;
    /// DecimalPlaces is a separate integer count.
    /// </summary>
    public interface INumericEditControl : IEditControl, IControlWithReadOnly
    {
        decimal Minimum { get; set; }
        decimal Maximum { get; set; }
        decimal Increment { get; set; }
        int DecimalPlaces { get; set; }
        /// <summary>
        /// Shown beside the number (UINumeric.Unit).
        /// </summary>
        object Unit { get; set; }
    }
    public interface ISwitchEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface ITextAreaEditControl : IEditControl, IControlWithReadOnly
    {
        /// <summary>
        /// The box is as high as its text's lines, within these (UIString's line counts).
        /// </summary>
        int MinimumHeightLines { get; set; }
        int MaximumHeightLines { get; set; }
    }
    public interface ITextEditControl : IEditControl, IControlWithReadOnly
    {
        UIKeyboard Keyboard { get; set; }
        bool IsPassword { get; set; }
    }
    public interface ITimeSpanEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface ITokenEditControl : IEditControl, IControlWithReadOnly
    {
    }
    public interface ITrackBarEditControl : IEditControl, IControlWithReadOnly
    {
    }
}
