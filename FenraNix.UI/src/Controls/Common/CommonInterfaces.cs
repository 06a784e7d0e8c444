/*
 * Declares the contracts for common platform controls. Several are empty marker interfaces that
 * only give ControlFactory results a distinct type. The others expose just a few events or
 * properties. A button control joins the visual, caption, icon and button contracts, and a check
 * button control adds CheckedChanged to it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Common
{
    public interface IBadgeControl
    {
    }
    public interface IButtonControl : IVisualControl, IControlWithCaption, IControlWithIcon, IButton
    {
    }
    public interface ICheckButton
    {
        event EventHandler CheckedChanged;
    }
    public interface ICheckButtonControl : IButtonControl, ICheckButton
    {
    }
    public interface IControlFocusController
    {
    }
    public interface IControlWithBackgroundImage
    {
    }
    /// <summary>
    /// A control that can show its content as a link switches this on through IsLink and reports
    /// clicks through LinkClicked.
    /// </summary>
    public interface IControlWithLink
    {
        bool IsLink { get; set; }
        event EventHandler LinkClicked;
    }
    public interface IControlWithStyle
    {
    }
    public interface IImageViewControl
    {
    }
    /// <summary>
    /// Text, colour and font are the only settings a label exposes here.
    /// </summary>
    public interface ILabelControl
    {
        string Text { get; set; }
        UIColor Color { get; set; }
        UIFont Font { get; set; }
    }
    public interface IPlaceholderControl
    {
        object Tag { get; set; }
    }
    public interface ISearchBarControl
    {
    }
    public interface ISearchBarControlWithProgress : ISearchBarControl
    {
    }
    public interface ISeparatorControl
    {
    }
    public interface IStaticControl : IControlWithBorder
    {
    }
    public interface ITextControl
    {
        UIColor Color { get; set; }
    }
    public interface IVisualControlLayout
    {
    }
}
