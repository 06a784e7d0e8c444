/*
 * Supplies the default logic for a report column: its cell value, its sort parts and its cell
 * style. GetStyle builds the style in a fixed order: a dictionary or enum caption and icon, then
 * the hyperlink, then the alignment, then the metadata style delegate, and finally the overridable
 * FillCellStyle hook. Each later step can override the ones before it. The style is created
 * lazily, so a column with nothing to apply gets null. Default and DictionaryLogic are shared,
 * lazily created instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FenraNix.Reports.Data;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace FenraNix.Reports.Logic
{
    public class ReportViewColumnLogic : IReportViewColumnLogic
    {
        /// <summary>
        /// This is an empty subclass, so DictionaryLogic behaves like Default but is a separate
        /// instance of a distinct type.
        /// </summary>
        class DictionaryLogicClass : ReportViewColumnLogic { }

        /// <summary>
        /// Pairs one column order element with a sort direction. The element must not be null.
        /// </summary>
        public class OrderInfo
        {
            public ReportViewColumnElement Primitive { get; }
            public bool SortDescending { get; }

            public OrderInfo(ReportViewColumnElement primitive, bool sortDescending)
            {
                Guard.ArgumentNotNull(primitive, nameof(primitive));

                Primitive = primitive;
                SortDescending = sortDescending;
            }
        }

        #region Fields

        private static ReportViewColumnLogic _default;
        private static ReportViewColumnLogic _dictionaryLogic;

        #endregion
        #region Properties

        /// <summary>
        /// Both shared instances are created on first access and reused after that.
        /// </summary>
        public static ReportViewColumnLogic Default => _default ?? (_default = new ReportViewColumnLogic());
        public static ReportViewColumnLogic DictionaryLogic => _dictionaryLogic ?? (_dictionaryLogic = new DictionaryLogicClass());

        #endregion
        #region GetValue

        /// <summary>
        /// A metadata value delegate takes precedence. Without one, only the first raw value,
        /// context[0], is converted to the column type, with null passed as the conversion default.
        /// </summary>
        public virtual object GetValue(ReportViewColumnValueContext context, ReportViewColumn column)
        {
            return column.Metadata.ValueDelegate != null ? column.Metadata.ValueDelegate(context, column) : DataHelper.TryChangeTypeDefault(context[0], column.Type, null);
        }

        #endregion
        #region GetStyle

        /// <summary>
        /// Each order element of the column gets the same direction. The sequence is produced
        /// lazily, one element at a time, as it is enumerated.
        /// </summary>
        public virtual IEnumerable<OrderInfo> GetOrderParts(ReportViewColumn column, bool sortDescending)
        {
            foreach (var part in column.OrderElements)
                yield return new OrderInfo(part, sortDescending);
        }

        public virtual GridCellStyle GetStyle(ReportViewColumnValueContext context, ReportViewColumn column, object columnValue)
        {
            var hyperlink = column.Metadata.HyperlinkMacro;
            var dictionary = column.Metadata.DictionaryName;
            var alignment = column.Metadata.HorizontalAlignment;
            var styleDelegate = column.Metadata.StyleDelegate;

            GridCellStyle style = null;

            // A dictionary name takes precedence over enum handling. When the dictionary or the
            // entry is not found, the style stays empty, with no caption or icon.
            if (!string.IsNullOrEmpty(dictionary))
            {
                style = new GridCellStyle();

                var dict = context.ListUnit.DictionaryProvider[dictionary];
                var dictEntry = dict?.GetEntry(columnValue);
                if (dictEntry != null)
                {
                    style.Icon = context.ListUnit.ImageProvider?.GetImage(dictEntry.IconName);
                    style.CustomCaption = true;
                    style.Caption = dictEntry.DisplayName;
                }
            }
            else if (columnValue != null && columnValue.GetType().IsEnum)
            {
                // For enum types marked with the icon-font attribute, the enum value itself
                // becomes the icon and the caption is cleared.
                if (columnValue.GetType().GetCustomAttribute<FenraNix.UI.Annotations.UIIconFontResourceAttribute>() != null)
                    style = new GridCellStyle { CustomCaption = true, Caption = null, Icon = columnValue };
                else if (Enum.IsDefined(columnValue.GetType(), columnValue))
                {
                    var descriptor = FenraNix.UI.ComponentModel.UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(columnValue);
                    var imageProvider = context.ListUnit.ImageProvider;
                    style = new GridCellStyle
                    {
                        CustomCaption = true,
                        Caption = descriptor.DisplayName,
                        Icon = descriptor.GetImage() ??
                               imageProvider?.GetImage($"{columnValue.GetType().Name}_{columnValue}") ??
                               imageProvider?.GetImage($"{columnValue}") ??
                               descriptor.GetImage(),
                    };
                }
            }

            if (!string.IsNullOrEmpty(hyperlink))
            {
                if (style == null)
                    style = new GridCellStyle();
                // Each {name} placeholder is replaced. The column's own name uses the computed
                // column value, and any other name reads the raw context value; a null becomes an
                // empty string. For example, "/item/{Id}" with Id 7 gives "/item/7".
                style.Hyperlink = hyperlink.ResolveMacro('{', '}', x => (x == column.Name ? columnValue : context[x]).ToStringDefault(string.Empty));
            }

            if (alignment.HasValue)
            {
                if (style == null)
                    style = new GridCellStyle();
                style.Alignment = alignment.Value;
            }

            if (styleDelegate != null)
            {
                if (style == null)
                    style = new GridCellStyle();
                // The delegate runs after the built-in settings, so it can change the caption,
                // icon, hyperlink or alignment set above.
                styleDelegate(context, column, columnValue, style);
            }

            // The style is passed by reference, so an override can create, replace or clear it.
            FillCellStyle(context, column, columnValue, ref style);

            return style;
        }

        public virtual void FillCellStyle(ReportViewColumnValueContext context, ReportViewColumn column, object columnValue, ref GridCellStyle style)
        {
        }

        #endregion
    }
}
