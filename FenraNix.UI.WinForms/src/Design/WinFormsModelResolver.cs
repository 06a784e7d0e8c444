/*
 * Adds built-in menu commands to list and tree properties after the base resolver has filled them
 * in, when the control shows a menu and is not read-only. A local helper called once per action
 * builds one command element per action. Each element either wraps a command already on the
 * control settings or creates a new collection command. Each element goes into both the model's
 * menu elements and the property's own command list.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI.Annotations;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Models.Controls;
using FenraNix.UI.WinForms.Controls.Commands;
using FenraNix.UI.WinForms.Resources;

namespace FenraNix.UI.WinForms.Design
{
    public class WinFormsModelResolver : UIModelResolver
    {
        public WinFormsModelResolver(UIPlatform platform) : base(platform)
        {
        }


        protected override void FillPropertyControlAsList(UIProperty property, UIModelPropertyDescriptor descriptor)
        {
            // The base fill runs first, and the cast below relies on it, since it reads the
            // control settings from the property.
            base.FillPropertyControlAsList(property, descriptor);

            var control = (UIListControlSettings)property.Control;
            // A hidden menu or a read-only control gets no commands at all.
            if (control.ShowMenu && !control.ReadOnly)
            {
                // The local helper captures this counter and increments it on each call, so Add,
                // Remove, Move up and Move down get orders 0, 1, 2 and 3.
                var index = 0;
                AddAttachedCommand(() => new GridControlAddCommand(), control.InsertCommand, UIPlatformIcons.Add, "Add");
                AddAttachedCommand(() => new GridControlRemoveCommand(), control.DeleteCommand, UIPlatformIcons.Remove, Strings.Remove);
                // Move up and Move down pass no existing command, so they always use the built-in
                // command.
                AddAttachedCommand(() => new GridControlMoveUpCommand(), null, UIPlatformIcons.ArrowUp, "Move up");
                AddAttachedCommand(() => new GridControlMoveDownCommand(), null, UIPlatformIcons.ArrowDown, "Move down");

                void AddAttachedCommand(Func<CollectionCommandBase> creator, UIElementCommand existing, object defaultIcon, string caption)
                {
                    // The command runs on the existing command's controller if there is one, and
                    // otherwise on the model's first controller.
                    var command = new UIElementCommand(existing?.Controller ?? this.Model.Controllers[0]) { Caption = caption, ContextMemberName = property.Name, Section = UICommandSection.ListMenu, Order = index++ };
                    if (existing == null)
                    {
                        var controlCommand = creator();
                        controlCommand.Icon = defaultIcon;
                        command.Command = controlCommand;
                    }
                    else
                    {
                        // A configured command is kept but wrapped, so it gets the default icon.
                        var proxyCommand = new ProxyCommand(existing.Command, defaultIcon);
                        command.Command = proxyCommand;
                    }

                    // Registering the command in both collections makes it part of the model menu
                    // and ties it to this property.
                    this.Model.MenuElements.Add(command);
                    property.Commands.Add(command);
                }
            }
        }
        protected override void FillPropertyControlAsTree(UIProperty property, UIModelPropertyDescriptor descriptor)
        {
            base.FillPropertyControlAsTree(property, descriptor);

            var control = (UITreeControlSettings)property.Control;
            if (control.ShowMenu && !control.ReadOnly)
            {
                var icons = WinFormsPlatform.Instance.Icons;

                // As in the list case, Add, Add child and Remove get orders 0, 1 and 2 from this
                // captured counter.
                var index = 0;
                AddAttachedCommand(() => new TreeListControlAddCommand(), control.InsertCommand, UIPlatformIcons.Add, "Add");
                // Add child is the only action here with its own insert command setting on the
                // tree control.
                AddAttachedCommand(() => new TreeListControlAddChildCommand(), control.InsertChildCommand, UIPlatformIcons.AddChild, "Add child");
                AddAttachedCommand(() => new TreeListControlRemoveCommand(), control.DeleteCommand, UIPlatformIcons.Remove, Strings.Remove);

                void AddAttachedCommand(Func<CollectionCommandBase> creator, UIElementCommand existing, object defaultIcon, string caption)
                {
                    var command = new UIElementCommand(existing?.Controller ?? this.Model.Controllers[0]) { Caption = caption, ContextMemberName = property.Name, Section = UICommandSection.ListMenu, Order = index++ };
                    if (existing == null)
                    {
                        var controlCommand = creator();
                        controlCommand.Icon = defaultIcon;
                        command.Command = controlCommand;
                    }
                    else
                    {
                        var proxyCommand = new ProxyCommand(existing.Command, defaultIcon);
                        command.Command = proxyCommand;
                    }

                    this.Model.MenuElements.Add(command);
                    property.Commands.Add(command);
                }
            }
        }
    }
}
