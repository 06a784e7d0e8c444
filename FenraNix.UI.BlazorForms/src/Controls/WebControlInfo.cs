/*
 * Adapts a WebControl to IControlVisualController. Visible and enabled state pass straight
 * through. Content visibility and activity also require the parent's visual controller to agree,
 * recursing up until a control has no parent. VisibleChanged fires only through OnVisibleChanged,
 * with the control as sender.
 */
namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// The visual controller of a web control: visibility and enabled state, parent and platform.
    /// </summary>
    public class WebControlInfo : IControlVisualController
    {
        public WebControl WebControl { get; }

        public WebControlInfo(WebControl control)
        {
            WebControl = control;
        }

        public event EventHandler VisibleChanged;

        public object Control => WebControl;
        public UIPlatform Platform => BlazorFormsPlatform.Instance;
        public object Parent => WebControl.Parent;
        public bool IsVisible { get => WebControl.IsVisible; set => WebControl.IsVisible = value; }
        public bool IsEnabled { get => WebControl.IsEnabled; set => WebControl.IsEnabled = value; }
        public bool IsContentVisible => WebControl.IsVisible && WebControl.IsContentVisible && (WebControl.Parent?.VisualController.IsContentVisible ?? true);
        public bool IsActive => WebControl.IsActive && (WebControl.Parent?.VisualController.IsActive ?? true);
        /// <summary>
        /// Example: a visible control inside a parent whose content is hidden is Inactive, and a
        /// hidden control is Collapsed whatever its parents are.
        /// </summary>
        public ControlVisibilityState State => !WebControl.IsVisible
            ? ControlVisibilityState.Collapsed
            : IsContentVisible ? ControlVisibilityState.Normal : ControlVisibilityState.Inactive;

        internal void OnVisibleChanged()
        {
            VisibleChanged?.Invoke(WebControl, EventArgs.Empty);
        }
    }
}
