/*
 * An abstract base for edit controls built on an HTML input element. Render optionally wraps the
 * input in a Bootstrap-style input group with prepend and append parts supplied by subclasses;
 * RenderInput and RenderInputAttributes give the element and its type, and subclasses can override
 * them to add markup around the input.
 */
using System;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.BlazorForms.Controls
{
    public abstract class InputControl : EditControl, IControlWithDataStateColor
    {
        private UIColor _dataStateColor;

        public UIColor DataStateColor
        {
            get => _dataStateColor;
            set => SetValue(ref _dataStateColor, value);
        }
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            var prepend = GetInputGroupPrepend();
            var append = GetInputGroupAppend();

            var hasGroup = prepend != null || append != null;
            // The wrapper div appears only when a prepend or append part exists; Skip(2) matches
            // the two builder calls of the wrapped branch.
            if (hasGroup)
            {
                builder.OpenElement("div");
                builder.AddAttribute("class", "input-group");
            }
            else
                builder.Skip(2);

            using (builder.CreateSection(100))
            {
                if (prepend != null)
                {
                    builder.OpenElement("div");
                    builder.AddAttribute("class", "input-group-prepend");
                    prepend(builder);
                    builder.CloseElement();
                }
            }

            // Rendered between the two sections, so prepend comes before the input and append
            // after it.
            RenderInput(builder);

            using (builder.CreateSection(100))
            {
                if (append != null)
                {
                    builder.OpenElement("div");
                    builder.AddAttribute("class", "input-group-append");
                    append(builder);
                    builder.CloseElement();
                }
            }

            if (hasGroup)
                builder.CloseElement();
        }

        protected virtual Action<DynamicRenderTreeBuilder> GetInputGroupPrepend()
        {
            return null;
        }
        protected virtual Action<DynamicRenderTreeBuilder> GetInputGroupAppend()
        {
            return null;
        }

        protected abstract string GetInputType();
        protected virtual void RenderInput(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("input");
            RenderInputAttributes(builder);
            builder.CloseElement();
        }
        protected virtual void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            // The type comes first, then the shared attributes from RenderAttributes.
            builder.AddAttribute("type", GetInputType());
            RenderAttributes(builder);
        }
    }
}
