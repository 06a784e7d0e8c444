/*
 * Renders a breadcrumb trail as a nav element holding an ordered list, with one list item and link
 * for each entry in Items. Entries come from CreateItem, which ties each one to this control so
 * that a caption change asks for a re-render. Adding or removing entries also asks for a
 * re-render, through the observable list's CollectionChanged handler. Clicking a link raises that
 * entry's Click event, and the last entry gets the active class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.BlazorForms.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Menus;

public class CrumbBarControl : WebControl, ICrumbBarControl
    {
        /// <summary>
        /// Breadcrumb entry bound to its owning control; the Caption setter compares before
        /// assigning, so setting the same text again does not trigger a re-render.
        /// </summary>
        private class Item : ICrumbBarItem
        {
            private string _caption;

            public event EventHandler Click;
            public CrumbBarControl Owner { get; }
            public string Caption
            {
                get => _caption;
                set
                {
                    if (_caption != value)
                    {
                        _caption = value;
                        Owner.StateHasChanged();
                    }
                }
            }

            public Item(CrumbBarControl owner)
            {
                Owner = owner;
            }

            public void OnClick()
            {
                Click?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Entries are rendered in list order; RenderItem casts each one to Item, so entries placed
        /// here must come from CreateItem.
        /// </summary>
        public IList<ICrumbBarItem> Items { get; }

        public CrumbBarControl()
        {
            var items = new ObservableListCollection<ICrumbBarItem>();
            items.CollectionChanged += OnItemsCollectionChanged;
            Items = items;
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("nav");
            RenderAttributes(builder);
            builder.AddAttribute("aria-label", "breadcrumb");
            builder.OpenElement("ol");
            builder.AddAttribute("class", "breadcrumb");
            builder.Foreach(Items, RenderItem);
            builder.CloseElement();
            builder.CloseElement();
        }
        private void RenderItem(DynamicRenderTreeBuilder builder, ICrumbBarItem item)
        {
            // Compares by reference with the final entry, so if the same instance appeared more
            // than once, every occurrence would be marked active.
            var last = ReferenceEquals(item, Items[Items.Count - 1]);

            builder.OpenElement("li");
            builder.AddAttribute("class", "breadcrumb-item" + (last ? " active" : string.Empty));
            builder.OpenElement("a");
            builder.AddEmptyHrefAttribute();
            // The cast throws InvalidCastException for any ICrumbBarItem not created by
            // CreateItem.
            builder.AddAttribute("onclick", ((Item)item).OnClick);
            builder.AddContent(item.Caption);
            builder.CloseElement();
            builder.CloseElement();
        }

        public ICrumbBarItem CreateItem()
        {
            return new Item(this);
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            StateHasChanged();
        }
    }
