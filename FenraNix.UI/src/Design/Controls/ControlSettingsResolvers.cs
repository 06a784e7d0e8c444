/*
 * Turns a list or tree member's UIList and UITree attributes into control settings. The list
 * resolver copies the attribute's flags and member names, looks up its Enter, Add and Delete
 * command names in the model and builds the columns from the item type. The tree resolver takes
 * its child and parent member names from UITree and then reuses the same Fill for the UIList part,
 * so both controls share one column-building path. CreateColumns makes either one self column for
 * a simple item type or one column per browsable member, ordered by UIListColumn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Descriptors;

namespace FenraNix.UI.Design.Controls
{
    public class ListControlSettings : UIListControlSettings
    {
    }

    public class TreeControlSettings : UITreeControlSettings
    {
    }

    /// <summary>
    /// Reads the settings of one kind of control from a member's attributes; a platform registers
    /// its own (UIPlatform.RegisterControlSettingsResolver) to add to them.
    /// </summary>
    public abstract class ControlSettingsResolver
    {
    }

    public class ListControlSettingsResolver : ControlSettingsResolver
    {
        /// <summary>
        /// A null attribute is replaced by a default UIListAttribute, so the settings then hold
        /// that attribute's defaults; a subclass can override this to adjust the result.
        /// </summary>
        protected virtual ListControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute)
        {
            var settings = new ListControlSettings();
            Fill(settings, resolver, descriptor, attribute ?? new UIListAttribute());
            return settings;
        }
        /// <summary>
        /// Lets code in this assembly reach the protected, possibly overridden Resolve.
        /// </summary>
        internal ListControlSettings ResolveInternal(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute) => Resolve(resolver, descriptor, attribute);

        internal static void Fill(UIListControlSettings settings, UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute)
        {
            settings.ViewType = attribute.ViewType;
            settings.ReadOnly = attribute.ReadOnly;
            settings.ShowMenu = attribute.ShowMenu;
            settings.ShowFind = attribute.ShowFind;
            settings.ShowColumns = attribute.ShowColumns;
            settings.AllowSorting = attribute.AllowSorting;
            settings.SelectMode = attribute.SelectMode;
            // The Item names win; the Row names are used only when the Item one is null.
            settings.FocusedItemMember = attribute.FocusedItemProperty ?? attribute.FocusedRowProperty;
            settings.SelectedItemsMember = attribute.SelectedItemsProperty ?? attribute.SelectedRowsProperty;
            settings.FiltersViewProperty = attribute.FiltersViewProperty;
            settings.EnterCommand = resolver.Model.FindCommand(attribute.EnterCommand);
            settings.InsertCommand = resolver.Model.FindCommand(attribute.AddCommand);
            settings.DeleteCommand = resolver.Model.FindCommand(attribute.DeleteCommand);
            // A member typed object lists the items of the collection it holds; a tree list shows
            // the columns of its items' own type (its first item's).
            var list = descriptor.Type == typeof(object) || attribute.ViewType == UIListViewType.Tree ? descriptor.Property.Getter(resolver.Model.Instance) : null;
            // Only for a tree: the runtime type of the first non-null item, so the columns follow
            // the items' actual type; null when the list is empty, holds only nulls or is not
            // enumerable.
            var itemType = attribute.ViewType == UIListViewType.Tree ? (list as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault(x => x != null)?.GetType() : null;
            // Falls back first to the item type of the collection read above, then to that of the
            // member's declared type.
            settings.Columns.AddRange(CreateColumns(itemType ?? FenraNix.Utils.CollectionHelper.GetItemType(list) ?? FenraNix.Utils.CollectionHelper.GetItemType(descriptor.Type)));
        }

        /// <summary>
        /// The item type's members with UIListColumn, or all its browsable members when none has
        /// one, in UIListColumn order; an item of a simple type (text, number, enum, date) is its
        /// own column.
        /// </summary>
        internal static IEnumerable<IListColumn> CreateColumns(Type itemType)
        {
            // No type, or plain object, has no members to read, so there are no columns.
            if (itemType == null || itemType == typeof(object))
                return Enumerable.Empty<IListColumn>();

            // A nullable type is judged by its underlying type, so int? counts as simple while the
            // column keeps the nullable type.
            var type = Nullable.GetUnderlyingType(itemType) ?? itemType;
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(DateTime))
            {
                // A descriptor whose getter returns the item itself, so the single column shows
                // each value; it is marked not editable.
                var self = new DelegatePropertyDescriptor(itemType, itemType, string.Empty, x => x, null, null);
                return new[] { new ListColumn { Descriptor = self, Name = string.Empty, FieldName = string.Empty, Caption = string.Empty, ColumnType = itemType, Editable = false, AutoSize = true } };
            }

            // Members hidden by Browsable(false) or UIBrowsable(false) are dropped, while a member
            // with neither attribute is kept. Index is the position among the kept members, used
            // for unmarked members and as the tie-breaker.
            var properties = TypeDescriptorProvider.Default.CreateFromType(itemType).Properties
                .Where(x => x.Attributes.OfType<BrowsableAttribute>().FirstOrDefault()?.Browsable != false && x.Attributes.OfType<UIBrowsableAttribute>().FirstOrDefault()?.Browsable != false)
                .Select((x, i) => (Property: x, Column: x.Attributes.OfType<UIListColumnAttribute>().FirstOrDefault(), Index: i))
                .ToList();
            // Once any member has UIListColumn, the unmarked ones are dropped; when none is
            // marked, all browsable members stay.
            if (properties.Any(x => x.Column != null))
                properties = properties.Where(x => x.Column != null).ToList();

            // Marked columns sort by Order when it is 0 or more, otherwise by DeclarationOrder.
            // Example: A (Order 2, index 0), B (Order -1, DeclarationOrder 0, index 1) and C
            // (Order 2, index 2) get keys 2, 0 and 2, so they sort B, A, C.
            return properties
                .OrderBy(x => x.Column == null ? x.Index : x.Column.Order >= 0 ? x.Column.Order : x.Column.DeclarationOrder)
                .ThenBy(x => x.Index)
                .Select(x =>
                {
                    // Editable needs a setter and, on a marked member, no Read flag in its
                    // ColumnType. A Hidden column stays in the list with Visible false, and
                    // GroupIndex is -1 without a column attribute.
                    var column = new ListColumn
                    {
                        Descriptor = x.Property,
                        Name = x.Property.Name,
                        FieldName = x.Property.Name,
                        Caption = UIMemberDisplayDescriptorProvider.GetDescriptor(x.Property).DisplayName,
                        ColumnType = x.Property.Type,
                        Editable = x.Property.Setter != null && (x.Column == null || (x.Column.ColumnType & UIListColumnType.Read) == 0),
                        Visible = x.Column?.Hidden != true,
                        GroupIndex = x.Column?.GroupIndex ?? -1,
                        AutoSize = x.Column?.AutoSize == true || x.Column?.SizeMode == UIListColumnSizeMode.Fill || x.Column?.SizeMode == UIListColumnSizeMode.Automatic,
                        DisplayFormat = x.Column?.Format,
                        Attributes = x.Property.Attributes
                    };
                    // A size is the column's width; shared out among the columns sized by the list.
                    if (x.Column?.Size > 0)
                        column.Width = x.Column.Size;
                    // The alignment is copied only when the attribute reports it was set, so
                    // otherwise the column keeps its default.
                    if (x.Column?.HasAlignment == true)
                        column.HorizontalAlignment = x.Column.Alignment;
                    return (IListColumn)column;
                })
                .ToList();
        }
    }

    public class TreeControlSettingsResolver : ControlSettingsResolver
    {
        /// <summary>
        /// The UITree attribute may be null, which leaves both member names null.
        /// </summary>
        protected virtual TreeControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UITreeAttribute attribute)
        {
            var settings = new TreeControlSettings
            {
                ChildNodesMember = attribute?.ChildNodesMember,
                ParentMember = attribute?.ParentMember
            };
            // The list part comes from the member's own UIList, or from defaults when it has none.
            // Fill sets only list settings, so the tree names set above are kept.
            ListControlSettingsResolver.Fill(settings, resolver, descriptor, descriptor.GetAttribute<UIListAttribute>() ?? new UIListAttribute());
            return settings;
        }
        /// <summary>
        /// Lets code in this assembly reach the protected, possibly overridden Resolve for trees.
        /// </summary>
        internal TreeControlSettings ResolveInternal(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UITreeAttribute attribute) => Resolve(resolver, descriptor, attribute);
    }
}
