/*
 * Wraps Blazor's RenderTreeBuilder and assigns sequence numbers itself: each frame it adds takes
 * CurrentSequence and then increments it, so callers never write literal numbers. Blazor's diffing
 * matches frames by sequence number, so the numbering must come out the same on every render.
 * Regions restart numbering at zero and restore it on close, Foreach and Iterate restart at the
 * same number for every item, and Skip, SkipSection and the null or empty branches use up numbers
 * for content left out. Templates plug in through Begin, Iterate and the template Foreach
 * overloads, with ref-struct sections closing what was opened when they are disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms;

public class DynamicRenderTreeBuilder
{
    private readonly RenderTreeBuilder _builder;
    /// <summary>
    /// Resume numbers of the enclosing regions, created on the first OpenRegion.
    /// </summary>
    private Stack<int> _sequences;
    /// <summary>
    /// The number the next added frame takes.
    /// </summary>
    public int CurrentSequence { get; private set; }

    internal DynamicRenderTreeBuilder(RenderTreeBuilder builder)
    {
        _builder = builder;
    }

    public RegionSection BeginRegion([CallerLineNumber] int line = 0)
    {
        CurrentSequence += line;
        OpenRegion();

        return new RegionSection(this);
    }
    /// <summary>
    /// Opens the region with the current number, saves the number just after it and restarts at
    /// zero, so frames inside are numbered independently of what came before. Example: at 12 the
    /// region takes 12, 13 is pushed, inner frames start at 0.
    /// </summary>
    public void OpenRegion()
    {
        _builder.OpenRegion(CurrentSequence++);
        (_sequences ??= new Stack<int>(3)).Push(CurrentSequence);
        CurrentSequence = 0;
    }
    /// <summary>
    /// Restores the number saved by the matching OpenRegion, so later frames continue as if the
    /// region took one number. With no prior OpenRegion the stack is null or empty and this throws.
    /// </summary>
    public void CloseRegion()
    {
        CurrentSequence = _sequences.Pop();
        _builder.CloseRegion();
    }

    public void OpenElement(string elementName)
    {
        _builder.OpenElement(CurrentSequence++, elementName);
    }
    /// <summary>
    /// SetKey applies to the frame just opened, so it must follow OpenElement directly.
    /// </summary>
    public void OpenElementWithKey(string elementName, object key)
    {
        _builder.OpenElement(CurrentSequence++, elementName);
        _builder.SetKey(key);
    }
    public void AddElementReferenceCapture(Action<ElementReference> elementReferenceCaptureAction)
    {
        _builder.AddElementReferenceCapture(CurrentSequence++, elementReferenceCaptureAction);
    }

    public void CloseElement()
    {
        _builder.CloseElement();
    }

    /// <summary>
    /// Emits a WebControlComponent keyed by the control, so Blazor keeps one component instance per
    /// control even when siblings are reordered, and the reference capture hands the control to
    /// that instance. Two numbers are used, and a null control skips the same two so later frames
    /// keep theirs.
    /// </summary>
    public void AddWebControl(WebControl control, bool forceRebuild = false)
    {
        if (control != null)
        {
            _builder.OpenComponent(CurrentSequence++, typeof(WebControlComponent));
            _builder.SetKey(control);

            _builder.AddComponentReferenceCapture(CurrentSequence++, c => ((WebControlComponent)c).SetControlInternal(control));

            _builder.CloseComponent();

            if (forceRebuild)
                control.StateHasChanged();
        }
        else
        {
            Skip(2);
        }
    }

    public void AddMarkupContent(string markupContent)
    {
        _builder.AddMarkupContent(CurrentSequence++, markupContent);
    }

    public void AddContent(string textContent)
    {
        _builder.AddContent(CurrentSequence++, textContent);
    }
    public void AddContent(object textContent)
    {
        _builder.AddContent(CurrentSequence++, textContent);
    }
    /// <summary>
    /// Renders text with line breaks as br elements. The section reserves at least two numbers, so
    /// frames after it keep their numbers whether the text is null, blank or multi-line;
    /// whitespace-only text becomes one non-breaking space.
    /// </summary>
    public void AddTextContext(string text)
    {
        using var sectionId = CreateSection(2);

        if (!string.IsNullOrEmpty(text))
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                AddMarkupContent("&nbsp;");
                return;
            }

            var hasText = false;
            // Carriage returns are removed and the whole text is trimmed before splitting on
            // newlines, so "a\r\nb" renders as a, br, b. Each line restarts at the same number,
            // and br comes only before the second and later lines.
            this.Foreach(text.Replace("\r", string.Empty).Trim().Split('\n'), x =>
            {
                if (hasText)
                {
                    OpenElement("br");
                    CloseElement();
                }

                AddContent(x);
                hasText = true;
            });
        }
    }

    /// <summary>
    /// Gives a link an href that does not navigate.
    /// </summary>
    public void AddEmptyHrefAttribute()
    {
        _builder.AddAttribute(CurrentSequence++, "href", "javascript:void(0)");
    }

    public void AddAttribute(string name, bool value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, string value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, object value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, Action value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, Action<ChangeEventArgs> value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddMouseEvent(string name, Action<MouseEventArgs> value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, Func<Task> value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, Func<ChangeEventArgs, Task> value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddEventStopPropagationAttribute(string name)
    {
        _builder.AddEventStopPropagationAttribute(CurrentSequence++, name, true);
    }
    public void AddAttribute(string name, MulticastDelegate value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(string name, EventCallback value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute<T>(string name, EventCallback<T> value)
    {
        _builder.AddAttribute(CurrentSequence++, name, value);
    }
    public void AddAttribute(Action<BlazorWebControlAttributes> attributesResolver)
    {
        var attributes = new BlazorWebControlAttributes();
        attributesResolver(attributes);

        attributes.Render(this);
    }
    public void AddAttribute<T>(T model, Action<T, BlazorWebControlAttributes> attributesResolver)
    {
        var attributes = new BlazorWebControlAttributes();
        attributesResolver(model, attributes);

        attributes.Render(this);
    }
    /// <summary>
    /// An empty value still uses one number, so the numbering stays the same whether or not a class
    /// is set; the style overload below does the same.
    /// </summary>
    public void AddAttribute(ClassAttributeValue value)
    {
        if (!value.IsEmpty)
            _builder.AddAttribute(CurrentSequence++, "class", value.Value);
        else
            Skip();
    }
    public void AddAttribute(StyleAttributeValue value)
    {
        if (!value.IsEmpty)
            _builder.AddAttribute(CurrentSequence++, "style", value.Value);
        else
            Skip();
    }

    /// <summary>
    /// Each Foreach restarts at the starting number for every item, so all items share the same
    /// numbers. Afterwards CurrentSequence is where the last item left it: starting at 10 with
    /// three numbers per item, each item uses 10 to 12 and the loop ends at 13; with no items it
    /// stays 10.
    /// </summary>
    public void Foreach<T>(IEnumerable<T> items, Action<DynamicRenderTreeBuilder, T> renderer)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            renderer(this, item);
        }
    }
    public void Foreach<T>(IEnumerable<T> items, Action<T> renderer)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            renderer(item);
        }
    }
    /// <summary>
    /// Passes each item's index and reads through the list indexer.
    /// </summary>
    public void Foreach<T>(IList<T> items, Action<T, int> renderer)
    {
        var sequenceIndex = CurrentSequence;
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            CurrentSequence = sequenceIndex;
            renderer(item, i);
        }
    }
    /// <summary>
    /// Wraps each item in the template; the overloads below add per-item attributes, and a null
    /// attributes function passes null.
    /// </summary>
    public void Foreach<T>(IEnumerable<T> items, RenderTemplate template, Action<DynamicRenderTreeBuilder, T> renderer)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            template.Render(this, x => renderer(x, item));
        }
    }
    public void Foreach<T>(IEnumerable<T> items, RenderTemplate template, Action<DynamicRenderTreeBuilder, T> renderer, Func<T, BlazorWebControlAttributes> attributes)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            template.Render(this, x => renderer(x, item), attributes?.Invoke(item));
        }
    }
    public void Foreach<T>(IEnumerable<T> items, RenderTemplate template, Action<DynamicRenderTreeBuilder, T> renderer, Func<T, BlazorWebControlAttributes> attributes, Action<DynamicRenderTreeBuilder, T> attributesRenderer)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            template.Render(this, x => renderer(x, item), attributes?.Invoke(item), x => attributesRenderer?.Invoke(x, item));
        }
    }
    /// <summary>
    /// Lazy: the reset runs when the caller's loop advances, so the loop body must do each item's
    /// rendering to get the same numbers.
    /// </summary>
    public IEnumerable<T> Iterate<T>(IEnumerable<T> items)
    {
        var sequenceIndex = CurrentSequence;
        foreach (var item in items)
        {
            CurrentSequence = sequenceIndex;
            yield return item;
        }
    }

    /// <summary>
    /// Uses up one number for a frame left out.
    /// </summary>
    public void Skip()
    {
        var _ = ++CurrentSequence;
    }
    public void Skip(int count)
    {
        CurrentSequence += count;
    }
    /// <summary>
    /// Advances by the caller's source line, as BeginRegion does, without opening a region.
    /// </summary>
    public void SkipLines([CallerLineNumber] int line = 0)
    {
        CurrentSequence += line;
    }
    /// <summary>
    /// Creates a section which, when disposed, moves <see cref="CurrentSequence"/> to at least <paramref name="minSequenceCount"/> past its start,
    /// so that the sequence numbers after a conditionally rendered block stay the same.
    /// </summary>
    /// <remarks>
    /// <example><code>
    /// RenderTemplate.Render(... => {
    ///     b.OpenElement("XXX");
    ///     RenderHead(b, "elmevex-ws-gr-v elmevex-ws-gr-v-h");
    ///     using (b.CreateSection(2)) {
    ///         if (areHorizontal) b.OpenElement("header");
    ///         b.Foreach(...);
    ///         if (areHorizontal) b.CloseElement();
    ///     }
    /// 
    ///     b.OpenElement("main");
    ///     RenderBackstage(b);
    ///     b.Foreach(_panels, (x, panel) => x.AddWebControl(panel));
    ///     b.CloseElement();
    /// });
    /// </code></example>
    /// </remarks>
    public SkipSection CreateSection(int minSequenceCount)
    {
        return new SkipSection(this, minSequenceCount);
    }
    public TemplateSection Begin(RenderTemplate template, ClassAttributeValue classList)
    {
        return Begin(template, new BlazorWebControlAttributes { Class = classList });
    }
    /// <summary>
    /// template.Begin reports whether it opened something that needs closing; the returned section
    /// hands that flag to template.Close when disposed, so use it in a using block.
    /// </summary>
    public TemplateSection Begin(RenderTemplate template, Action<DynamicRenderTreeBuilder> renderAttributes)
    {
        var needClose = template.Begin(this, null, renderAttributes);
        return new TemplateSection(this, template, needClose);
    }
    public TemplateSection Begin(RenderTemplate template, BlazorWebControlAttributes attributes = null, Action<DynamicRenderTreeBuilder> renderAttributes = null)
    {
        var needClose = template.Begin(this, attributes, renderAttributes);
        return new TemplateSection(this, template, needClose);
    }
    public TemplateSection Begin(RenderTemplate template, Action<BlazorWebControlAttributes> attributesResolver, Action<DynamicRenderTreeBuilder> renderAttributes = null)
    {
        // Attributes are allocated only when a resolver is given; otherwise the template receives
        // null.
        BlazorWebControlAttributes attributes = null;
        if (attributesResolver != null)
            attributesResolver(attributes ??= new BlazorWebControlAttributes());

        var needClose = template.Begin(this, attributes, renderAttributes);
        return new TemplateSection(this, template, needClose);
    }
    /// <summary>
    /// Opens the template around each item before yielding it and closes it when the caller's loop
    /// moves on, so the loop body renders inside the template. renderAttributes is appended to the
    /// item's attributes, creating them if the function gave none, and key goes unchanged to every
    /// item.
    /// </summary>
    public IEnumerable<T> Iterate<T>(RenderTemplate template, IEnumerable<T> items, Func<T, BlazorWebControlAttributes> getAttributes = null, Action<DynamicRenderTreeBuilder, T> renderAttributes = null, object key = null)
    {
        foreach (var item in Iterate(items))
        {
            BlazorWebControlAttributes attributes = getAttributes?.Invoke(item);
            if (renderAttributes != null)
            {
                attributes ??= new BlazorWebControlAttributes();
                attributes.Add(b => renderAttributes(b, item));
            }

            var needClose = template.Begin(this, attributes, key: key);
            yield return item;

            template.Close(this, needClose);
        }
    }
    /// <summary>
    /// Here each item is its own key, so Blazor matches every template element to its item across
    /// renders.
    /// </summary>
    public IEnumerable<T> Iterate<T>(RenderTemplate template, IEnumerable<T> items, Action<T, BlazorWebControlAttributes> attributesResolver)
    {
        foreach (var item in Iterate(items))
        {
            BlazorWebControlAttributes attributes = null;
            if (attributesResolver != null)
            {
                attributes = new BlazorWebControlAttributes();
                attributesResolver(item, attributes);
            }

            var needClose = template.Begin(this, attributes, key: item);
            yield return item;

            template.Close(this, needClose);
        }
    }

    #region Types

    /// <summary>
    /// These ref structs live only on the stack and are closed by a using statement, so a section
    /// cannot outlive the render call that created it.
    /// </summary>
    public readonly ref struct RegionSection
    {
        private readonly DynamicRenderTreeBuilder _builder;

        internal RegionSection(DynamicRenderTreeBuilder builder)
        {
            _builder = builder;
        }

        public void Dispose()
        {
            _builder.CloseRegion();
        }
    }
    public readonly ref struct TemplateSection
    {
        private readonly DynamicRenderTreeBuilder _builder;
        private readonly RenderTemplate _template;
        private readonly bool _needClose;

        internal TemplateSection(DynamicRenderTreeBuilder builder, RenderTemplate template, bool needClose)
        {
            _builder = builder;
            _template = template;
            _needClose = needClose;
        }

        public void Dispose()
        {
            _template.Close(_builder, _needClose);
        }
    }
    /// <summary>
    /// Records the minimum end at creation and on dispose raises CurrentSequence to it, never
    /// lowering it. Example: from 7 with a minimum of 2 the end is 9; if the block used one number
    /// the next frame takes 9, if it used four numbering stays at 11.
    /// </summary>
    public readonly ref struct SkipSection
    {
        private readonly DynamicRenderTreeBuilder _builder;
        private readonly int _minSequenceEnd;

        internal SkipSection(DynamicRenderTreeBuilder builder, int minSequenceCount)
        {
            _builder = builder;
            _minSequenceEnd = builder.CurrentSequence + minSequenceCount;
        }

        public void Dispose()
        {
            if (_builder.CurrentSequence < _minSequenceEnd)
                _builder.CurrentSequence = _minSequenceEnd;
        }
    }

    #endregion
}
