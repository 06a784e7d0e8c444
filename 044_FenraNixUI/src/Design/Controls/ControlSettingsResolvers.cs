using FenraNix.UI.Annotations;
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
        protected virtual ListControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute)
        {
            var settings = new ListControlSettings();
            Fill(settings, resolver, descriptor, attribute ?? new UIListAttribute());
            return settings;
        }
        internal ListControlSettings ResolveInternal(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute) => Resolve(resolver, descriptor, attribute);

        internal static void Fill(UIListControlSettings settings, UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute)
        {
            settings.ViewType = attribute.ViewType;
            settings.ReadOnly = attribute.ReadOnly;
            settings.ShowMenu = attribute.ShowMenu;
            settings.ShowFind = attribute.ShowFind;
            settings.AllowSorting = attribute.AllowSorting;
            settings.SelectMode = attribute.SelectMode;
            settings.FocusedItemMember = attribute.FocusedItemProperty ?? attribute.FocusedRowProperty;
            settings.SelectedItemsMember = attribute.SelectedItemsProperty ?? attribute.SelectedRowsProperty;
            settings.FiltersViewProperty = attribute.FiltersViewProperty;
            settings.EnterCommand = resolver.Model.FindCommand(attribute.EnterCommand);
            settings.InsertCommand = resolver.Model.FindCommand(attribute.AddCommand);
            settings.DeleteCommand = resolver.Model.FindCommand(attribute.DeleteCommand);
        }
    }

    public class TreeControlSettingsResolver : ControlSettingsResolver
    {
        protected virtual TreeControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UITreeAttribute attribute)
        {
            var settings = new TreeControlSettings
            {
                ChildNodesMember = attribute?.ChildNodesMember,
                ParentMember = attribute?.ParentMember
            };
            ListControlSettingsResolver.Fill(settings, resolver, descriptor, descriptor.GetAttribute<UIListAttribute>() ?? new UIListAttribute());
            return settings;
        }
        internal TreeControlSettings ResolveInternal(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UITreeAttribute attribute) => Resolve(resolver, descriptor, attribute);
    }
}
