/*
 * Core control contracts. An IControl exposes its platform side through VisualController.
 * ControlManager.GetControlInfo returns that controller directly and makes one only for objects
 * that are not IControl. ControlHelpers.GetParentLayout walks up through Parent and Platform.
 * IContainerControl's child methods are what ControlManager's GetChildren, InsertChild and
 * RemoveChild use before falling back to platform defaults. IEditControl and IWindow build on
 * these contracts.
 */
using System;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// The platform side of a control: the native control behind it and the platform it
    /// belongs to.
    /// </summary>
    public interface IControlVisualController
    {
        /// <summary>
        /// ControlManager.GetAsPlatformControl returns this for an IControl, so
        /// GetControlInterface&lt;T&gt; can also match the native control behind it.
        /// </summary>
        object Control { get; }
        UIPlatform Platform { get; }
        /// <summary>
        /// Null at the top of the tree; GetParentLayout then returns null.
        /// </summary>
        object Parent { get; }
        bool IsVisible { get; set; }
        bool IsEnabled { get; set; }
        /// <summary>
        /// Visible with all its parents.
        /// </summary>
        bool IsContentVisible { get; }
        bool IsActive { get; }
        ControlVisibilityState State { get; }

        event EventHandler VisibleChanged;
    }

    public interface IControl
    {
        IControlVisualController VisualController { get; }
    }

    public interface IVisualControl : IControl
    {
    }

    public interface IContainerControl : IVisualControl
    {
        /// <summary>
        /// ControlManager.FindByType recurses over this list, checking each control before its
        /// children and stopping at the first match.
        /// </summary>
        System.Collections.IList GetChildren();
        object GetChildLayoutInfo(object child);
        void InsertChild(object child, object childLayoutInfo);
        bool RemoveChild(object child);
    }

    public interface IContentControl : IVisualControl
    {
        object Content { get; set; }
    }

    public interface IControlWithCaption
    {
        string Caption { get; set; }
    }

    public interface IControlWithIcon
    {
        object Icon { get; set; }
    }

    public interface IControlWithClose
    {
        event EventHandler Closed;

        void Close();
    }

    public interface IControlWithReadOnly
    {
        bool ReadOnly { get; set; }
    }
}

namespace FenraNix.UI.Controls.Editors
{
    public interface IEditControl : IControl
    {
        object Value { get; set; }

        event EventHandler ValueChanged;
    }
}

namespace FenraNix.UI.Windows
{
    using FenraNix.UI.Controls;

    /// <summary>
    /// A platform window. Container is the WindowContainer that registered it.
    /// </summary>
    public interface IWindow : IContentControl, IControlWithClose, IControlWithCaption, IControlWithIcon
    {
        object Container { get; set; }

        event EventHandler Opened;
        event EventHandler Activated;
        event EventHandler Deactivated;
        event EventHandler CloseButtonClicked;

        bool TryBringToFront();
    }
}
