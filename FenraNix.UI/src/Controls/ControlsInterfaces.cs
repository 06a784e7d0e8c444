/*
 * Small capability interfaces that a control implements to opt into a feature. Platform code tests
 * a control for them by type. For example, ControlManager.SuspendLayout calls
 * IControlWithLayoutSuspend only when the control implements it, and otherwise returns false.
 * ControlHelpers.RegisterShowContextMenu hooks IButton.Click.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// RegisterShowContextMenu subscribes to Click and passes the event's sender on as the control
    /// that the context menu is shown for.
    /// </summary>
    public interface IButton
    {
        event EventHandler Click;
    }
    public interface IControlLayoutController
    {
        Thickness Margin { get; set; }
        Thickness Padding { get; set; }
        ControlLayoutAlignment Alignment { get; set; }
        /// <summary>
        /// NaN sizes to the content.
        /// </summary>
        double Width { get; set; }
        double Height { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        double MaxWidth { get; set; }
        double MaxHeight { get; set; }
    }
    public interface IControlTarget
    {
        IControl Proxy { get; set; }
    }
    public interface IControlWithBatchUpdate
    {
        void BeginUpdate();
        void EndUpdate();
    }
    public interface IControlWithBorder
    {
        bool ShowBorder { get; set; }
    }
    public interface IControlWithCleanupBindings
    {
        void CleanupBindings();
    }
    public interface IControlWithContextMenu
    {
    }
    public interface IControlWithFocusRestore
    {
        IViewFocusState GetFocusState();
        void RestoreFocusState(IViewFocusState focusState);
    }
    public interface IControlWithLayoutState
    {
        /// <summary>
        /// The control's layout, saved with its owner's state and given back to restore it.
        /// </summary>
        object Layout { get; set; }
    }
    /// <summary>
    /// ControlHelpers.BeginLayoutUpdate pairs these two calls. ResumeLayout runs only if
    /// SuspendLayout reported true, and only on the first Dispose, so each suspend is matched by at
    /// most one resume.
    /// </summary>
    public interface IControlWithLayoutSuspend
    {
        void SuspendLayout();
        void ResumeLayout(bool performLayout);
    }
    public interface IControlWithPrintPreview
    {
        void ShowPrintPreview();
    }
    public interface IControlWithSectionController
    {
        FenraNix.UI.Runtime.ISectionController SectionController { get; set; }
    }
    /// <summary>
    /// ControlManager.GetFocusState returns this state and RestoreFocusState takes it back. The
    /// base manager returns null and restores nothing, so a caller must allow for a null state.
    /// </summary>
    public interface IViewFocusState
    {
        object Control { get; }
    }
    public interface IWrappedControl
    {
        object Content { get; }
    }
}
