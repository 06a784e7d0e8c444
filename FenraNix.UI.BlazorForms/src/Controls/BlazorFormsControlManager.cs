/*
 * Translates between the framework's abstract controls and Blazor WebControl instances, unwrapping
 * an IControl through its visual controller to reach the web control. Identity and parent lookups
 * go through the non-throwing GetAsControl, while GetAsPlatformControl throws on unusable input.
 * Child, focus and search operations mostly return empty results or do nothing.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class BlazorFormsControlManager : ControlManager
{
    /// <summary>
    /// Process-wide instance reached through Default; replacing it affects every later caller.
    /// </summary>
    private static BlazorFormsControlManager s_default = new();
    internal static BlazorFormsControlManager Default
    {
        get => s_default;
        // Guard rejects null before assignment, so Default never returns null.
        set
        {
            Guard.ArgumentNotNull(value, nameof(value));
            s_default = value;
        }
    }

    /// <summary>
    /// A WebControl is returned as is. An IControl yields its visual controller's control cast to
    /// WebControl, and the cast throws if that control is another type. Anything else throws
    /// ArgumentException.
    /// </summary>
    public override object GetAsPlatformControl(object control)
    {
        return control as WebControl ?? (control is IControl c
            ? (WebControl)c.VisualController.Control
            : throw new ArgumentException(control.GetType().Name + " does not inherit from WebControl."));
    }
    /// <summary>
    /// Only WebControl instances get visual controller info; other objects yield null.
    /// </summary>
    protected override IControlVisualController? CreateControlInfo(object control)
    {
        return control is WebControl c ? new WebControlInfo(c) : null;
    }

    public override bool EndEditOnActiveControl(object control)
    {
        return true;
    }
    public override string? GetId(object control)
    {
        var c = GetAsControl(control);
        return c?.Id;
    }
    public override object? FindById(object control, string id)
    {
        return null;
    }

    public override IViewFocusState? GetFocusState(object control)
    {
        return null;
    }
    public override void RestoreFocusState(object control, IViewFocusState focusState)
    {
    }

    public override object? GetParent(object control)
    {
        var c = GetAsControl(control);
        return c?.Parent;
    }
    protected override IList GetChildrenDefault(object control)
    {
        return Array.Empty<object?>();
    }
    public override object? GetChildLayoutInfoDefault(object container, object child)
    {
        return null;
    }
    public override void InsertChildDefault(object container, object child, object? childLayoutInfo)
    {
    }
    /// <summary>
    /// Removing children is not supported and always throws.
    /// </summary>
    public override bool RemoveChildDefault(object container, object child)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Non-throwing counterpart of GetAsPlatformControl, used by GetId and GetParent. It returns
    /// null when the object is neither a WebControl nor an IControl whose visual controller holds
    /// one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static WebControl? GetAsControl(object control)
    {
        return control is WebControl c ? c : (control as IControl)?.VisualController?.Control as WebControl;
    }
}
