using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls
{
    public interface IButton
    {
        event EventHandler Click;
    }
    public interface IControlLayoutController
    {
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
    }
    public interface IControlWithLayoutState
    {
    }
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
    }
    public interface IViewFocusState
    {
        object Control { get; }
    }
    public interface IWrappedControl
    {
        object Content { get; set; }
    }
}
