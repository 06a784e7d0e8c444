/*
 * Sets the CSS classes and link behaviour of each tab page. The header item and link of the active
 * page gain "active". The content of every other page is hidden with "d-none", and all content is
 * hidden when TabsHeadersOnly is set.
 */
namespace FenraNix.UI.BlazorForms.Controls
{
    public partial class TabbedControl
    {
        /// <summary>
        /// The header item of the active page is marked active.
        /// </summary>
        protected virtual void ResolvePageHeaderAttributes(ITabbedPage page, BlazorWebControlAttributes attributes)
        {
            if (page == ActivePage)
                attributes.Class = ClassAttributeValue.Combine(attributes.Class, "active");
        }
        /// <summary>
        /// Only the active page's content is shown.
        /// </summary>
        protected virtual void ResolveContentAttributes(ITabbedPage page, BlazorWebControlAttributes attributes)
        {
            if (page != ActivePage || TabsHeadersOnly)
                attributes.Class = ClassAttributeValue.Combine(attributes.Class, "d-none");
        }
        protected virtual void ResolvePageHeaderLinkAttributes(ITabbedPage page, BlazorWebControlAttributes attributes)
        {
            // The href makes the anchor act as a link without navigating away.
            attributes.Add("href", "javascript:void(0)");
            // The lambda captures this page, so each link reports its own page to OnPageClick.
            attributes.AddEvent("onclick", () => OnPageClick(page));
            if (page == ActivePage)
                attributes.Class = ClassAttributeValue.Combine(attributes.Class, "active");
        }
    }
}
