namespace FenraNix.UI.BlazorForms.Styles
{
    // The scheduler imports this namespace; nothing it calls lives here in this build.
}

namespace FenraNix.UI.BlazorForms.Controls.Views
{
    internal partial class SchedulerControl
    {
        /// <summary>
        /// With resource grouping, the days of each resource are one column group, after the hours
        /// column of the days view, so that the stylesheet can set the resources apart.
        /// </summary>
        private void RenderColumnGroups(DynamicRenderTreeBuilder builder, bool hoursColumn, int daysCount)
        {
            if (hoursColumn)
            {
                builder.OpenElement("colgroup");
                builder.CloseElement();
            }
            else
            {
                builder.Skip();
            }

            builder.Foreach(_resources, _ =>
            {
                builder.OpenElement("colgroup");
                builder.AddAttribute("span", daysCount);
                builder.CloseElement();
            });
        }
    }
}
