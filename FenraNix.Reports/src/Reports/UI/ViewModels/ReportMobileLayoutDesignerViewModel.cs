/*
 * Turns a report layout whose root is a list view into editable row, column and child view models
 * for a mobile layout designer, and CreateLayout turns them back into a new layout. Lengths are
 * copied as unit type and value, and children field by field, with Content cloned in both
 * directions. Font and text-color styles are kept in the layout by name and mapped through two
 * fixed lookup tables: an unknown name loads as the default style, and a style missing from a
 * table saves with a null name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.Controllers;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Styles;
using FenraNix.Utils;
using FenraNix.UI.Components;

namespace FenraNix.Reports.UI.ViewModels
{
    [UIWindowLayout(MinWidth = 1200, MinHeight = 600)]
    [UIController(typeof(ReportMobileLayoutDesignerController))]
    internal class ReportMobileLayoutDesignerViewModel : TreeRelationModelBase
    {
        /// <summary>
        /// Rows, Columns and Children are get-only; the constructor fills them once, and the
        /// designer then edits these same collections.
        /// </summary>
        [UILayout(0, 0, RowSize = 250, RowSizeMode = SizeMode.Stretch)]
        [UILabel(Show = true)]
        [UIList(ViewType = UIListViewType.Grid)]
        public IList<ReportLayoutLengthViewModel> Rows { get; }

        [UILayout(0, 1)]
        [UILabel(Show = true)]
        [UIList(ViewType = UIListViewType.Grid)]
        public IList<ReportLayoutLengthViewModel> Columns { get; }

        [UILayout(1, 0, ColumnSpan = 2)]
        [UILabel(Show = true)]
        [UIList(ViewType = UIListViewType.Grid)]
        public IList<ReportMobileLayoutChildViewModel> Children { get; }

        internal ReportViewExplorer Directory { get; }

        /// <summary>
        /// Typed as object; it holds the Children collection of an explorer view model built over
        /// Directory.
        /// </summary>
        internal object ColumnLookupRepository { get; }

        internal IList<Tuple<UIFont, string>> FontStylesDataSource { get; }

        /// <summary>
        /// Only three colors are offered. Loading finds a color by its name, and saving finds the
        /// name by the color value.
        /// </summary>
        internal IList<Tuple<UIColor, string>> TextColorStylesDataSource { get; }


        public ReportMobileLayoutDesignerViewModel(ReportLayout layout, ReportViewExplorer directory)
        {
            Directory = directory;
            // Column choices come from a fresh explorer tree over the same directory.
            ColumnLookupRepository = new ReportExplorerDirectoryViewModel(directory).Children;

            // Names here are the keys stored in the layout; renaming one leaves saved layouts
            // resolving to the default font.
            FontStylesDataSource = new[]
            {
                Tuple.Create(UIFont.Default, "Default"),
                Tuple.Create(UIStyleManager.SubheadingFont, "Subheading"),
                Tuple.Create(UIStyleManager.Body2Font, "Body 2"),
                Tuple.Create(UIStyleManager.Body1Font, "Body 1"),
                Tuple.Create(UIFont.Default.With(UIFontWeight.Bold), "Default - Bold"),
                Tuple.Create(UIStyleManager.SubheadingFont.With(UIFontWeight.Bold), "Subheading  - Bold"),
                Tuple.Create(UIStyleManager.Body2Font.With(UIFontWeight.Bold), "Body 2 - Bold"),
                Tuple.Create(UIStyleManager.Body1Font.With(UIFontWeight.Bold), "Body 1 - Bold"),
                Tuple.Create(UIFont.Default.With(UIFontWeight.Medium), "Default - Medium"),
                Tuple.Create(UIStyleManager.SubheadingFont.With(UIFontWeight.Medium), "Subheading  - Medium"),
                Tuple.Create(UIStyleManager.Body2Font.With(UIFontWeight.Medium), "Body 2 - Medium"),
                Tuple.Create(UIStyleManager.Body1Font.With(UIFontWeight.Medium), "Body 1 - Medium"),
            };
            TextColorStylesDataSource = new[]
            {
                Tuple.Create(UIColor.Default, "Default"),
                Tuple.Create(UIStyleManager.PrimaryTextColor, "Primary"),
                Tuple.Create(UIStyleManager.SecondaryTextColor, "Secondary"),
            };

            // Each collection is created with this view model passed in, before the AddRange calls
            // below fill it.
            Rows = new ChildCollection<ReportLayoutLengthViewModel>(this);
            Columns = new ChildCollection<ReportLayoutLengthViewModel>(this);
            Children = new ChildCollection<ReportMobileLayoutChildViewModel>(this);
            // Anything other than a list-view root, or no layout at all, starts the designer with
            // empty rows, columns and children.
            if (layout?.RootComponent is ReportLayoutListViewComponent lv)
            {
                // Each length becomes a new view model, so edits in the designer leave the source
                // layout untouched until CreateLayout builds a fresh one.
                Rows.AddRange(lv.ItemTemplateRows.Select(x => new ReportLayoutLengthViewModel { UnitType = x.UnitType, Value = x.Value }));
                Columns.AddRange(lv.ItemTemplateColumns.Select(x => new ReportLayoutLengthViewModel { UnitType = x.UnitType, Value = x.Value }));
                // Names must match exactly, spacing included: a stored "Body 2 - Bold" loads as
                // Body2Font with bold weight. "Subheading  - Bold" needs its double space, and any
                // unmatched or null name falls back to UIFont.Default or UIColor.Default.
                Children.AddRange(lv.ItemTemplateChildren.Select(x => new ReportMobileLayoutChildViewModel
                {
                    Row = x.Row,
                    RowSpan = x.RowSpan,
                    Column = x.Column,
                    ColumnSpan = x.ColumnSpan,
                    Content = x.Content?.Clone(),
                    FontStyle = FontStylesDataSource.FirstOrDefault(y => y.Item2 == x.FontStyleName)?.Item1 ?? UIFont.Default,
                    TextColorStyle = TextColorStylesDataSource.FirstOrDefault(y => y.Item2 == x.TextColorStyleName)?.Item1 ?? UIColor.Default,
                    DefaultText = x.DefaultText,
                    VerticalAlignment = x.VerticalAlignment,
                    HorizontalAlignment = x.HorizontalAlignment
                }));
            }
        }


        /// <summary>
        /// Each call builds a new layout from the current collections and changes no state, so it
        /// can be called more than once.
        /// </summary>
        public ReportLayout CreateLayout()
        {
            // Always writes a list-view root, whatever kind of root the input layout had.
            var layout = new ReportLayoutListViewComponent();

            layout.ItemTemplateRows.AddRange(Rows.Select(x => new ReportLayoutLength { UnitType = x.UnitType, Value = x.Value }));
            layout.ItemTemplateColumns.AddRange(Columns.Select(x => new ReportLayoutLength { UnitType = x.UnitType, Value = x.Value }));
            // Styles are matched with == against the tables. A font or color not found there gets
            // a null name, which reloads as the default.
            layout.ItemTemplateChildren.AddRange(Children.Select(x => new ReportLayoutListViewComponent.Child
            {
                Row = x.Row,
                RowSpan = x.RowSpan,
                Column = x.Column,
                ColumnSpan = x.ColumnSpan,
                Content = x.Content?.Clone(),
                // The styles' names, by which the layout is read back.
                FontStyleName = FontStylesDataSource.FirstOrDefault(y => y.Item1 == x.FontStyle)?.Item2,
                TextColorStyleName = TextColorStylesDataSource.FirstOrDefault(y => y.Item1 == x.TextColorStyle)?.Item2,
                DefaultText = x.DefaultText,
                VerticalAlignment = x.VerticalAlignment,
                HorizontalAlignment = x.HorizontalAlignment
            }));

            // Only RootComponent is set on the returned layout; its other properties keep their
            // defaults.
            return new ReportLayout
            {
                RootComponent = layout
            };
        }
    }
}
