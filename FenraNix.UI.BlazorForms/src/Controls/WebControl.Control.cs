namespace FenraNix.UI.BlazorForms.Controls
{
    public abstract partial class WebControl : IVisualControl
    {
        /// <summary>
        /// The attributes every control puts on its root element: its id, and d-none while hidden.
        /// </summary>
        protected virtual void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            if (!string.IsNullOrEmpty(Id))
                attributes.Add("id", Id);
            if (!IsVisible)
                attributes.Class = ClassAttributeValue.Combine(attributes.Class, "d-none");
        }
    }
}
