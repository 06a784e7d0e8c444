/*
 * A Panel that always scrolls automatically, exposing its minimum scroll size as separate doubles
 * and its child controls as a single Content value converted by WinFormsTypesConverter.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;

namespace FenraNix.UI.WinForms.Controls.Views;

public class ScrollViewControl : Panel, IScrollViewControl
{
    #region IControl

    public IControlVisualController VisualController { get; }

    #endregion

    #region IPanel

    /// <summary>
    /// Each setter rebuilds AutoScrollMinSize and keeps the other dimension. Doubles are truncated
    /// by the int cast, for example 120.9 becomes 120.
    /// </summary>
    public double AutoScrollMinWidth
    {
        get => AutoScrollMinSize.Width;
        set => AutoScrollMinSize = new Size((int)value, (int)AutoScrollMinHeight);
    }

    public double AutoScrollMinHeight
    {
        get => AutoScrollMinSize.Height;
        set => AutoScrollMinSize = new Size((int)AutoScrollMinWidth, (int)value);
    }

    /// <summary>
    /// AutoScroll always reports true and ignores assignments; the constructor sets the base
    /// property so scrolling is actually on.
    /// </summary>
    public override bool AutoScroll
    {
        get => true;
        set { }
    }

    #endregion

    #region Content 

    public object Content
    {
        get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
        set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
    }

    #endregion

    #region Constructors

    public ScrollViewControl()
    {
        VisualController = new WinFormsControlInfo(this);
        base.AutoScroll = true;
    }

    #endregion
}
