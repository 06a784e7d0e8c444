/*
 * Collects the attributes of one rendered element: "class" and "style" are merged into their own
 * values, and every other attribute or event handler goes into an ordered list. Combine overlays
 * one set on another so that a later set's custom attributes replace same-named earlier ones.
 * Render writes Class, then Style, then the list, then any extra renderers. A replaced or skipped
 * entry stays in the list as a marker holding a count for builder.Skip, so later entries keep
 * their positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.Utils;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Utils
{
    public class BlazorWebControlAttributes
    {
        /// <summary>
        /// Entries in insertion order; a null name marks a skip entry whose third item is the count
        /// passed to builder.Skip, while named entries carry 0.
        /// </summary>
        private List<(string name, object value, int skip)> _customs;

        internal ClassAttributeValue Class;
        internal StyleAttributeValue Style;
        internal Action<DynamicRenderTreeBuilder> CustomRenderer;

        public BlazorWebControlAttributes()
        {
        }
        /// <summary>
        /// Copy used by Combine; ToList gives the copy its own list, so adding to the result never
        /// changes the source's entries.
        /// </summary>
        private BlazorWebControlAttributes(BlazorWebControlAttributes other)
        {
            Class = other.Class;
            Style = other.Style;
            _customs = other._customs?.ToList();
        }

        public void AddEvent(string name, Action value)
        {
            // These names must reach Class and Style through Add(string, string), so an Action
            // value for them is refused.
            if (string.Equals(name, "class", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(name, "style", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"Invalid value type for attribute {name}.", nameof(value));

            AddCustom(name, value);
        }

        /// <summary>
        /// Names match case-insensitively, and the first match is turned into a one-count skip
        /// rather than removed. Example: adding "id", "title", then "ID" leaves [skip 1, title,
        /// ID].
        /// </summary>
        private void AddCustom(string name, object value)
        {
            if (_customs == null)
                _customs = new List<(string, object, int)>();
            else
                for (var i = 0; i < _customs.Count; i++)
                    if (string.Equals(_customs[i].name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        _customs[i] = (null, null, 1);
                        break;
                    }

            _customs.Add((name, value, 0));
        }
        public void Add(string name, string value)
        {
            // class and style merge into their own values instead of becoming custom attributes.
            if (string.Equals(name, "class", StringComparison.OrdinalIgnoreCase))
                Class = ClassAttributeValue.Combine(Class, value);
            else if (string.Equals(name, "style", StringComparison.OrdinalIgnoreCase))
                Style = StyleAttributeValue.Combine(Style, value);
            else
                AddCustom(name, value);
        }

        /// <summary>
        /// Classes and styles are joined, custom attributes of the second win; either may be null.
        /// </summary>
        public static BlazorWebControlAttributes Combine(BlazorWebControlAttributes first, BlazorWebControlAttributes second)
        {
            // A null side returns the other argument itself, not a copy.
            if (first == null)
                return second;
            if (second == null)
                return first;

            var result = new BlazorWebControlAttributes(first)
            {
                Class = ClassAttributeValue.Combine(first.Class, second.Class),
                Style = StyleAttributeValue.Combine(first.Style, second.Style),
            };
            // Replaying through AddCustom turns any of the first set's same-named entries into
            // skips, so the second set's values win; the second set's skip markers are carried
            // over unchanged.
            if (second._customs != null)
                foreach (var (name, value, skip) in second._customs)
                {
                    if (name == null)
                        result.Skip(skip);
                    else
                        result.AddCustom(name, value);
                }
            // Delegate addition keeps both sets of renderers, with the first set's running before
            // the second's; either side may be null.
            result.CustomRenderer = first.CustomRenderer + second.CustomRenderer;
            return result;
        }

        public void Skip(int count = 1)
        {
            _customs ??= new List<(string, object, int)>();
            _customs.Add((null, null, count));
        }

        public void Add(Action<DynamicRenderTreeBuilder> renderer)
            => CustomRenderer += renderer;

        public void Render(DynamicRenderTreeBuilder builder)
        {
            using var section = builder.CreateSection(100);

            builder.AddAttribute(Class);
            builder.AddAttribute(Style);

            if (_customs != null)
                for (var i = 0; i < _customs.Count; i++)
                {
                    var (name, value, skip) = _customs[i];

                    // The public Add methods only store strings or Actions, so these branches
                    // cover every named entry; a null string is written as an empty value.
                    if (name == null)
                        builder.Skip(skip);
                    else if (value == null || value is string)
                        builder.AddAttribute(name, value ?? string.Empty);
                    else if (value is Action action)
                        builder.AddAttribute(name, action);
                }

            // Runs after all list attributes, so renderers added with Add(Action) come last in the
            // element's attribute output.
            CustomRenderer?.Invoke(builder);
        }
    }
}
