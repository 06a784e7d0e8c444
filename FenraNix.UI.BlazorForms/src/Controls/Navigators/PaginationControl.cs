/*
 * Renders page links for a zero-based Current page out of Count pages and calls GoToPageAction
 * with the chosen index. Nothing is drawn when there is one page or fewer, and up to ten pages are
 * listed in full. Beyond ten pages, a five-page window around Current is shown with "<" and ">"
 * arrows, links to the first and last pages, and "..." gaps.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI;
using FenraNix.UI.BlazorForms;

namespace FenraNix.UI.BlazorForms.Controls.Navigators;

public class PaginationControl : WebControl
{
        private int _current;
        private int _count;
        public Action<int> GoToPageAction { get; set; }
        public int Current { get => _current; set => SetValue(ref _current, value); }
        public int Count { get => _count; set => SetValue(ref _count, value); }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            if (Count <= 1)
                return;

            var pages = new List<(int index, string txt)>();

            if (Count <= 10)
            {
                // Prosta numeracja
                for (int i = 0; i < Count; i++)
                    pages.Add((i, (i + 1).ToString()));
            }
            else
            {
                // Numeracja z ...

                int begin = Current - 2;
                // The window is Current±2, shifted to five pages at either end. With Count 20:
                // Current 1 gives begin -1, so 0..4, shown as "<",1–5,"...",20,">"; Current 10
                // gives "<",1,"...",9–13,"...",20,">"; Current 19 gives end 21, so 15..19, shown
                // as "<",1,"...",16–20 with no ">".
                int end = Current + 2;

                if (begin < 0)
                {
                    begin = 0;
                    end = 4;
                }
                else if (end >= Count)
                {
                    begin = Count - 5;
                    end = Count - 1;
                }

                if (Current > 0)
                    pages.Add((Current - 1, "<"));

                if (begin > 0)
                {
                    pages.Add((0, "1"));
                    // Index -1 marks a gap entry, which Render leaves without a click handler or
                    // href.
                    pages.Add((-1, "..."));
                }

                for (int i = begin; i <= end; i++)
                    pages.Add((i, (i + 1).ToString()));

                if (end + 1 < Count)
                {
                    pages.Add((-1, "..."));
                    pages.Add((Count - 1, Count.ToString()));
                }

                if (Current + 1 < Count)
                    pages.Add((Current + 1, ">"));
            }

            builder.OpenElement("nav");
            builder.OpenElement("ul");
            builder.AddAttribute("class", "pagination");
            builder.Foreach(pages, x => Render(builder, x.index, x.txt));
            builder.CloseElement();
            builder.CloseElement();
        }
        private void Render(DynamicRenderTreeBuilder builder, int index, string caption)
        {
            var liClass = "page-item";
            // The arrows carry Current−1 and Current+1, so only the numbered entry for Current is
            // marked active.
            if (Current == index)
                liClass += " active";

            builder.OpenElement("li");
            builder.AddAttribute("class", liClass);
            if (index >= 0)
            {
                // GoToPageAction is invoked without a null check, so it must be set before any
                // link is clicked.
                builder.AddAttribute("onclick", () => GoToPageAction(index));
                builder.AddAttribute("tabindex", "-1");
            }
            else
                builder.Skip(2);

            builder.OpenElement("a");
            builder.AddAttribute("class", "page-link");
            if (index >= 0)
            {
                builder.AddEmptyHrefAttribute();
                builder.AddAttribute("tabindex", "-1");
            }
            else
                builder.Skip(2);

            builder.AddContent(caption);

            builder.CloseElement();
            builder.CloseElement();
        }
    }
