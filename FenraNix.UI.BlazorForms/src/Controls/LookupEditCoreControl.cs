/*
 * The control only raises SearchRequested and ClearRequested; subscribers decide what a search or
 * clear means and write the outcome back through Text. Enter, ArrowDown and Delete raise these
 * events, and so do the two append buttons. Focus leaving the field rolls Value back to the last
 * committed Text. ReadOnly and IsLoading are kept apart and combined into the base read-only
 * state. The append area shows a spinner only while loading, and the clear and search buttons only
 * when the control is neither read-only nor loading.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// Text editor for lookups: typed text is only a search term, and the committed text is
    /// restored when focus leaves.
    /// </summary>
    public class LookupEditCoreControl : TextEditControl, ILookupEditCoreControl
    {
        private bool _isLoading;
        private bool _isReadOnly;
        private string _text;

        /// <summary>
        /// TextChanged has no storage of its own; its handlers are added to and removed from the
        /// inherited ValueChanged event.
        /// </summary>
        public event EventHandler TextChanged
        {
            add => ValueChanged += value;
            remove => ValueChanged -= value;
        }
        public event EventHandler ClearRequested;
        public event EventHandler SearchRequested;

        /// <summary>
        /// _text remembers the last text set from code; user typing changes Value only, so the two
        /// differ until a search commits.
        /// </summary>
        public string Text
        {
            get => Value;
            set
            {
                Value = value;
                _text = value;
            }
        }

        public bool ReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // The base read-only state is recomputed only when SetValue reports that the value
                // actually changed.
                if (SetValue(ref _isLoading, value))
                {
                    _isLoading = value;
                    RefreshReadOnly();
                }
            }
        }

        protected override string GetInputType()
        {
            return "text";
        }
        protected override void RenderAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderAttributes(builder);
            // Each focus-out calls OnFocusOut, which rewrites Text from _text.
            builder.AddAttribute("onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusOut));
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            // With autocomplete off, the browser does not offer its own suggestion list over the
            // field.
            attributes.Add("autocomplete", "off");
        }
        protected override Action<DynamicRenderTreeBuilder> GetInputGroupAppend()
        {
            return builder =>
            {
                if (IsLoading)
                {
                    builder.OpenElement("button");
                    builder.AddMarkupContent("<span class=\"spinner-grow spinner-grow-sm\" role=\"status\" aria-hidden=\"true\"></span>");
                    builder.CloseElement();
                }
                else
                    builder.Skip(2);

                if (!ReadOnly && !IsLoading)
                {
                    builder.OpenElement("button");
                    builder.AddAttribute("onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearRequested));
                    builder.AddAttribute("class", "btn btn-outline-secondary");
                    builder.AddAttribute("type", "button");
                    builder.AddAttribute("tabindex", "-1");
                    builder.AddContent("x");
                    builder.CloseElement();

                    builder.OpenElement("button");
                    builder.AddAttribute("onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchRequested));
                    builder.AddAttribute("class", "btn btn-outline-secondary");
                    builder.AddAttribute("type", "button");
                    builder.AddAttribute("tabindex", "-1");
                    builder.AddContent("...");
                    builder.CloseElement();
                }
                else
                    builder.Skip(3 * 4);
            };
        }

        #region Hotkey

        protected internal override bool ProcessHotkey(UIKey hotkey)
        {
            switch (hotkey)
            {
                case UIKey.Enter:
                    // Enter searches only if the text was edited or is empty; otherwise the
                    // current selection is kept.
                    if (Text != _text || string.IsNullOrEmpty(Text))
                        OnSearchRequested();
                    return true;
                // Unlike Enter, ArrowDown raises a search even when the text is unchanged.
                case UIKey.ArrowDown:
                    OnSearchRequested();
                    return true;
                // Delete raises ClearRequested without checking ReadOnly or IsLoading. The control
                // does not clear Text itself; that is left to subscribers.
                case UIKey.Delete:
                    OnClearRequested();
                    return true;
                default:
                    return base.ProcessHotkey(hotkey);
            }
        }
        #endregion
        #region Handlers

        private void OnFocusOut(FocusEventArgs e)
        {
            // Discards uncommitted typing by restoring the last text set from code.
            Text = _text;
        }

        private void RefreshReadOnly()
        {
            // Loading also makes the input read-only, hiding clear and search buttons while a
            // lookup runs.
            base.ReadOnly = _isReadOnly || _isLoading;
        }

        /// <summary>
        /// Both handlers only raise their event, so with no subscriber nothing happens.
        /// </summary>
        private void OnClearRequested()
        {
            ClearRequested?.Invoke(this, EventArgs.Empty);
        }
        private void OnSearchRequested()
        {
            SearchRequested?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
