/*
 * Adds collection commands to a list's resolved settings when the list shows a menu and is not
 * read-only: add, remove, move up and move down, in that order. Each command is added both to the
 * model's menu elements and to the list property's commands. The add and remove commands wrap the
 * list's own insert or delete command in a ProxyCommand with a platform icon when the list has
 * one. Otherwise, and always for move up and down, a new grid command with that icon is created.
 * The commands get rising Order values 0 to 3 from the shared index counter.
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
    public class WinFormsListControlSettingsResolver : ListControlSettingsResolver
    {
        protected override ListControlSettings Resolve(UIModelResolver resolver, UIModelPropertyDescriptor descriptor, UIListAttribute attribute)
        {
            var control = base.Resolve(resolver, descriptor, attribute);
            // A list that is read-only or has no menu is returned exactly as the base resolved it.
            if (control.ShowMenu && !control.ReadOnly)
            {
                int index = 0;
                var property = resolver.GetProperty(descriptor);

                AddCommand(() => new GridControlAddCommand(), control.InsertCommand, UIPlatformIcons.Add);
                AddCommand(() => new GridControlRemoveCommand(), control.DeleteCommand, UIPlatformIcons.Remove);
                AddCommand(() => new GridControlMoveUpCommand(), null, UIPlatformIcons.ArrowUp);
                AddCommand(() => new GridControlMoveDownCommand(), null, UIPlatformIcons.ArrowDown);

                void AddCommand(Func<CollectionCommandBase> creator, UIElementCommand existing, object defaultIcon)
                {
                    // The controller of the list's own command is reused when there is one,
                    // otherwise the model's first controller, so the model must have at least one
                    // controller.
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

                // The list refreshes on a change of the focused item only when no focused-item
                // member is set.
                control.RefreshWhenFocusedItemChanges = control.FocusedItemMember == null;
            }

            return control;
        }
    }
}
