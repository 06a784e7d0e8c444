/*
 * Hosts a dynamically built view inside a Blazor component. A DynamicViewManager, created with
 * this component, holds the Source and ReadOnly values, while the component acts as a container
 * with a single control slot that is filled and cleared through SetControlInternal. The
 * visual-control members report fixed values: no parent, a collapsed state, always active.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Runtime;

namespace FenraNix.UI.BlazorForms;

public class DynamicComponent : WebControlComponent, IDynamicViewControl, IControl, IContainerControl, IVisualControl, IControlVisualController
{
    private IDynamicViewManager Manager { get; }
    public IControlVisualController VisualController => this;

    [Parameter]
    public object Source
    {
        get => Manager.Source;
        set => Manager.Source = value;
    }

    public bool ReadOnly
    {
        get => Manager.ReadOnly;
        set => Manager.ReadOnly = value;
    }


    public DynamicComponent()
    {
        Manager = new DynamicViewManager(this);
    }

    IList IContainerControl.GetChildren()
    {
        // Returns zero or one child, since the slot holds at most one control.
        return Control != null ? new[] { Control } : Array.Empty<object>();
    }
    object IContainerControl.GetChildLayoutInfo(object child)
    {
        return null;
    }
    void IContainerControl.InsertChild(object child, object childLayoutInfo)
    {
        // The cast means only WebControl children can be inserted; any other object throws
        // InvalidCastException.
        SetControlInternal((WebControl)child);
    }
    bool IContainerControl.RemoveChild(object child)
    {
        // Reference comparison: only the hosted control is removed, and any other child returns
        // false and leaves the slot as it is.
        if (Control == child)
        {
            SetControlInternal(null);
            return true;
        }

        return false;
    }

    #region IVisualControl

    public new event EventHandler VisibleChanged;

    public UIPlatform Platform => BlazorFormsPlatform.Instance;
    public new object Control => base.Control;
    public object Parent => null;
    public ControlVisibilityState State => ControlVisibilityState.Collapsed;

    public bool IsVisible { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsContentVisible => IsVisible;
    public bool IsActive => true;

    #endregion
}
