/*
 * Adds collection commands to a tree's resolved settings when the tree shows a menu and is not
 * read-only: add, add child and remove, in that order, with Order values 0 to 2. Each command is
 * added both to the model's menu elements and to the tree property's commands. When the tree has
 * its own insert, insert-child or delete command, that command is wrapped in a ProxyCommand with
 * the platform icon. Otherwise a new tree list command with that icon is created. The tree version
 * differs from the list version only in its commands: there is an add-child command and no move
 * commands.
 */
using System;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.Models;
using FenraNix.UI.WinForms.Controls.Commands;

namespace FenraNix.UI.WinForms.Design.Controls
{
    public class WinFormsTreeControlSettingsResolver : TreeControlSettingsResolver
    {
        protected override TreeControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UITreeAttribute attribute)
        {
            var control = base.Resolve(resolver, descriptor, attribute);
            // A tree that is read-only or has no menu is returned exactly as the base resolved it.
            if (control.ShowMenu && !control.ReadOnly)
            {
                int index = 0;
                var property = resolver.GetProperty(descriptor);

                AddCommand(() => new TreeListControlAddCommand(), control.InsertCommand, UIPlatformIcons.Add);
                AddCommand(() => new TreeListControlAddChildCommand(), control.InsertChildCommand, UIPlatformIcons.AddChild);
                AddCommand(() => new TreeListControlRemoveCommand(), control.DeleteCommand, UIPlatformIcons.Remove);

                void AddCommand(Func<CollectionCommandBase> creator, UIElementCommand existing, object defaultIcon)
                {
                    // The tree's own command's controller is reused when there is one, otherwise
                    // the model's first controller, which must exist.
                    var command = new UIElementCommand(existing?.Controller ?? resolver.Model.Controllers[0])
                    {
                        ContextMemberName = property.Name,
                        Section = UICommandSection.Collection,
                        Order = index++
                    };

                    if (existing == null)
                    {
                        var innerCommand = creator();
                        innerCommand.Icon = defaultIcon;
                        command.Command = innerCommand;
                    }
                    else
                    {
                        var innerCommand = new ProxyCommand(existing.Command, defaultIcon);
                        command.Command = innerCommand;
                    }

                    resolver.Model.MenuElements.Add(command);
                    property.Commands.Add(command);
                }

                // Refresh on a change of the focused item is turned on only when no focused-item
                // member is set.
                control.RefreshWhenFocusedItemChanges = control.FocusedItemMember == null;
            }

            return control;
        }
    }
}
