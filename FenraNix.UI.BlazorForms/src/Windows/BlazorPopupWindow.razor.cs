/*
 * A popup window that renders through four templates: the root, an optional header, the content
 * and an optional footer. Nothing is rendered unless the window is both open and visible. The root
 * element is marked as a dialog with tabindex -1. If the window has a header bar, the close button
 * is drawn inside the header after the caption. Otherwise it stands alone before the content, and
 * it only appears when HasCloseButton is true.
 */
using System;
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.UI.BlazorForms.Utils;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal class BlazorPopupWindow : BlazorWindow
    {
        #region Static

        internal static readonly RenderTemplate RenderTemplate = new(typeof(BlazorPopupWindow));
        internal static readonly RenderTemplate RenderWindowHeaderTemplate = new(typeof(BlazorPopupWindow), "Header");
        internal static readonly RenderTemplate ContentTemplate = new(typeof(BlazorPopupWindow), "Content");
        internal static readonly RenderTemplate RenderWindowFooterTemplate = new(typeof(BlazorPopupWindow), "Footer");

        #endregion

        /// <summary>
        /// Null until set explicitly; while null, HasCloseButton follows HasWindowBar.
        /// </summary>
        private bool? _hasCloseButton;

        protected virtual bool HasWindowBar
            => false;
        /// <summary>
        /// Subclasses return a renderer to get a footer; with null, the footer template is not
        /// rendered at all.
        /// </summary>
        protected virtual Action<DynamicRenderTreeBuilder> FooterRenderer
            => null;
        public bool Backdrop { get; set; }
        public bool HasCloseButton
        {
            get => _hasCloseButton ?? HasWindowBar;
            set => _hasCloseButton = value;
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            if (!IsOpen || !IsVisible)
                return;

            RenderTemplate.Render(builder, RenderContentCore, GetAttributes());
        }
        protected override void RenderContentCore(DynamicRenderTreeBuilder builder)
        {
            // A window bar takes precedence, and its header draws the close button itself, so the
            // button is never drawn twice.
            if (HasWindowBar)
                RenderWindowHeaderTemplate.Render(builder, RenderHeader);
            else if (HasCloseButton)
                RenderCloseButton(builder);

            // The inherited content rendering, which draws the control built from Content, is
            // wrapped in the "Content" template.
            ContentTemplate.Render(builder, base.RenderContentCore);

            var footerRenderer = FooterRenderer;
            if (footerRenderer != null)
                RenderWindowFooterTemplate.Render(builder, footerRenderer);
        }

        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Add("tabindex", "-1");
            attributes.Add("role", "dialog");
        }
        protected virtual void RenderHeader(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("h5");
            builder.AddAttribute("class", "modal-title");
            builder.AddContent(PreparedCaption);
            builder.CloseElement();

            if (HasCloseButton)
                RenderCloseButton(builder);
        }
        protected virtual void RenderCloseButton(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("button");
            builder.AddAttribute("class", "close");
            builder.AddAttribute("aria-label", "CloseWindow");
            // Clicking only raises CloseButtonClicked; whether the window then closes is left to
            // that event's handlers.
            builder.AddAttribute("onclick", OnCloseButtonClicked);
            builder.AddAttribute("tabindex", "-1");

            builder.AddMarkupContent("<span aria-hidden=\"true\">&times;</span>");
            builder.CloseElement();
        }
    }
}
