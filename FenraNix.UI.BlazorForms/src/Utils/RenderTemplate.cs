/*
 * Describes one named part of a control's markup: an optional root element with its name,
 * attributes and class, plus renderers that run just after the element opens and just before it
 * closes. TemplateHelper.Prepare fills these in the first time the template is used, and again on
 * every use while TemplateHelper.LivePreview is on. A caller pairs Begin with Close, passing Close
 * the flag Begin returned, or uses Render, which runs Begin, the content and Close in that order.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Utils
{
    public class RenderTemplate
    {
        /// <summary>
        /// Cache for Get, keyed by owning type and name; its entries are created on first request
        /// and never removed.
        /// </summary>
        private static ConcurrentDictionary<(Type, string), RenderTemplate> s_dictionary = new ConcurrentDictionary<(Type type, string name), RenderTemplate>();

        public string DefaultRootName { get; set; } = "div";

        internal Action<DynamicRenderTreeBuilder> RendererOpen { get; set; }
        internal Action<DynamicRenderTreeBuilder> RendererClose { get; set; }
        internal BlazorWebControlAttributes RootAttributes { get; set; }
        internal string RootName { get; set; }
        /// <summary>
        /// Set after the first Prepare; while LivePreview is on, preparation is repeated anyway.
        /// </summary>
        internal bool Prepared { get; set; }

        public Type Type { get; }
        public string Name { get; }
        public string Class { get; set; }


        public RenderTemplate(Type type)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
        }
        /// <summary>
        /// A named template needs a non-empty name, so Get with a null or empty name throws here.
        /// </summary>
        public RenderTemplate(Type type, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Value cannot be null or empty.", nameof(name));

            Type = type ?? throw new ArgumentNullException(nameof(type));
            Name = name;
        }

        /// <summary>
        /// Binds the model into closures and forwards to the non-generic Render; the root-attribute
        /// closure is only built when a renderer is given.
        /// </summary>
        public void Render<T>(DynamicRenderTreeBuilder builder, T model, Action<DynamicRenderTreeBuilder, T> contentRenderer, BlazorWebControlAttributes attributes = null, Action<DynamicRenderTreeBuilder, T> rootAttributesRenderer = null)
            => Render(builder, x => contentRenderer(x, model), attributes, rootAttributesRenderer != null ? x => rootAttributesRenderer(x, model) : default);
        public void Render(DynamicRenderTreeBuilder builder, Action<DynamicRenderTreeBuilder> contentRenderer, BlazorWebControlAttributes attributes = null, Action<DynamicRenderTreeBuilder> rootAttributesRenderer = null)
        {
            if (!Prepared || TemplateHelper.LivePreview)
            {
                TemplateHelper.Prepare(this);
                Prepared = true;
            }

            var closeElement = Begin(builder, attributes, rootAttributesRenderer);
            contentRenderer?.Invoke(builder);
            Close(builder, closeElement);
        }

        public bool Begin(DynamicRenderTreeBuilder builder, BlazorWebControlAttributes attributes = null, Action<DynamicRenderTreeBuilder> rootAttributesRenderer = null, object key = null)
        {
            if (!Prepared || TemplateHelper.LivePreview)
            {
                TemplateHelper.Prepare(this);
                Prepared = true;
            }

            // When there is nothing to put on a root element, none is opened: only RendererOpen
            // runs, and the false result tells Close not to close an element.
            if (string.IsNullOrEmpty(RootName) && attributes == null && rootAttributesRenderer == null && string.IsNullOrEmpty(Class))
            {
                RendererOpen?.Invoke(builder);
                return false;
            }

            // Caller attributes are combined after the prepared root attributes, so the caller's
            // custom attributes win; Class is then merged in at the front of the combined set.
            attributes = BlazorWebControlAttributes.Combine(RootAttributes, attributes);
            if (!string.IsNullOrEmpty(Class))
                attributes = BlazorWebControlAttributes.Combine(new BlazorWebControlAttributes { Class = Class }, attributes);

            // A key is only attached when one is passed; the element name falls back to
            // DefaultRootName, "div" unless changed, when RootName is null.
            if (key != null)
                builder.OpenElementWithKey(RootName ?? DefaultRootName, key);
            else
                builder.OpenElement(RootName ?? DefaultRootName);

            // Attributes are written first, then the caller's root attributes, then the opening
            // renderer, which may add content.
            attributes?.Render(builder);
            rootAttributesRenderer?.Invoke(builder);
            RendererOpen?.Invoke(builder);

            return true;
        }
        public void Close(DynamicRenderTreeBuilder builder, bool closeElement)
        {
            RendererClose?.Invoke(builder);
            if (closeElement)
                builder.CloseElement();
        }

        /// <summary>
        /// Every caller asking for the same type and name gets the same shared instance.
        /// </summary>
        public static RenderTemplate Get(Type type, string name)
            => s_dictionary.GetOrAdd((type, name), x => new RenderTemplate(type, name));
    }
}
