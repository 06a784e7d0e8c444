using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Models.Controls;

namespace FenraNix.UI.Design.Descriptors
{
    /// <summary>
    /// A member of a view model with its attributes, as the model resolver reads it.
    /// </summary>
    public class UIModelPropertyDescriptor
    {
        public IPropertyDescriptor Property { get; }
        public int Index { get; }
        public string Name => Property.Name;
        public Type Type => Property.Type;
        public IList<Attribute> Attributes => Property.Attributes;
        public bool CanWrite => Property.Setter != null;

        public UIModelPropertyDescriptor(IPropertyDescriptor property, int index)
        {
            Property = property;
            Index = index;
        }

        public T GetAttribute<T>() where T : Attribute => Attributes.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// A member shown in the view: its editor kind, its place (group and layout), its control
    /// settings and the commands attached to it.
    /// </summary>
    public partial class UIProperty
    {
        public UIModelPropertyDescriptor Descriptor { get; }
        public string Name => Descriptor.Name;
        public Type Type => Descriptor.Type;
        public string DisplayName { get; set; }
        public UIControlKind Kind { get; set; }
        /// <summary>
        /// Settings of list and tree controls (UIListControlSettings, UITreeControlSettings).
        /// </summary>
        public object Control { get; set; }
        public List<UIElementCommand> Commands { get; } = new List<UIElementCommand>();
        /// <summary>
        /// The UIGroup path ("Tabs/General"); null in the root of the view.
        /// </summary>
        public string Group { get; set; }
        public bool IsTabGroup { get; set; }
        public UILayoutAttribute Layout { get; set; }
        public int Order { get; set; }
        public bool ShowLabel { get; set; } = true;
        public bool ReadOnly { get; set; }
        public UIAccessAttribute Access { get; set; }

        public UIProperty(UIModelPropertyDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public T GetAttribute<T>() where T : Attribute => Descriptor.GetAttribute<T>();
        public object GetValue(object model) => Descriptor.Property.Getter(model);
        public void SetValue(object model, object value) => Descriptor.Property.Setter(model, value);

        /// <summary>
        /// UIAccess: shown when the named member is true or, with a value, equals it; and when
        /// CanReadProperty names a true member. A model's member named after this one + CanRead
        /// shows it only while true.
        /// </summary>
        public bool IsVisible(object model)
        {
            if (GetMember(model, Name + "CanRead") is false)
                return false;
            if (Access == null)
                return true;
            if (Access.Property != null && !Equals(GetMember(model, Access.Property), Access.Value ?? true))
                return false;
            return Access.CanReadProperty == null || Equals(GetMember(model, Access.CanReadProperty), true);
        }
        /// <summary>
        /// Writable unless read-only, or UIAccess.CanWriteProperty names a member that is not true,
        /// or the model's member named after this one + CanWrite is false.
        /// </summary>
        public bool IsWritable(object model)
        {
            if (ReadOnly || GetMember(model, Name + "CanWrite") is false)
                return false;
            return Access?.CanWriteProperty == null || Equals(GetMember(model, Access.CanWriteProperty), true);
        }
        /// <summary>
        /// True when the model has a member named after this one + CanRead (shown only while it
        /// is true).
        /// </summary>
        public bool HasCanRead(object model) => model?.GetType().GetProperty(Name + "CanRead", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null;
        private static object GetMember(object model, string name)
        {
            return model?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(model, null);
        }
    }

    /// <summary>
    /// A command of the view: where it shows and the command that runs.
    /// </summary>
    public class UIElementCommand
    {
        public UIModelController Controller { get; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public IUICommand Command { get; set; }
        /// <summary>
        /// The member the command works on (a list or tree); null for commands of the view.
        /// </summary>
        public string ContextMemberName { get; set; }
        public string ContextPropertyName => ContextMemberName;
        public IUICommand Item => Command;
        public UICommandSection Section { get; set; }
        public UICommandBehavior Behavior { get; set; }
        public UIKey Key { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// False for a command hidden by Browsable(false) or UIBrowsable(false): it runs from its
        /// key or its list but shows no button.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// The group of a command tree the command is in (its UIGroup names a group member of its
        /// controller's descriptor); null for a command in no group.
        /// </summary>
        public UICommandGroup Group { get; set; }

        public UIElementCommand(UIModelController controller)
        {
            Controller = controller;
        }
    }

    /// <summary>
    /// A group of a command tree: a group member of a controller's descriptor, captioned by its
    /// value, in its parent group (its UIGroup), at its UIOrder and in its UICommandSection.
    /// </summary>
    public class UICommandGroup
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public int Order { get; set; }
        public UICommandSection Section { get; set; }
        public UICommandGroup Parent { get; set; }
    }

    /// <summary>
    /// Runs a view-model or controller method; its status comes from the status method.
    /// </summary>
    public class UIMethodCommand : IUIAsyncCommandWithResult, IUIMenuItem, IUICommandInternal, IUIMenuItemWithRefresh
    {
        private readonly Func<object> _invoke;
        private readonly Func<object> _invokeStatus;
        private IUICommandStatus _status;

        public object Icon { get; set; }
        public string Caption { get; set; }
        public UIColor Color => UIColor.Default;
        public UICommandBehavior Behavior { get; set; }
        public bool? IsForWindow => null;
        public IUICommandStatus Status => _status ?? (_status = GetStatus());
        /// <summary>
        /// Gives the caption again on each refresh, when set.
        /// </summary>
        public Func<string> CaptionMethod { get; set; }

        public UIMethodCommand(object model, object target, MethodInfo method, MethodInfo statusMethod)
            : this(() => Invoke(model, target, method), statusMethod == null ? null : (Func<object>)(() => Invoke(model, target, statusMethod)))
        {
        }
        /// <summary>
        /// A command of a controller's own type descriptor: the method and its status method are
        /// called without arguments.
        /// </summary>
        public UIMethodCommand(object target, IMethodDescriptor method, IMethodDescriptor statusMethod)
            : this(() => method.Invoke(target, Array.Empty<object>()), statusMethod == null ? null : (Func<object>)(() => statusMethod.Invoke(target, Array.Empty<object>())))
        {
        }
        private UIMethodCommand(Func<object> invoke, Func<object> invokeStatus)
        {
            _invoke = invoke;
            _invokeStatus = invokeStatus;
        }

        public void Refresh()
        {
            _status = GetStatus();
            if (CaptionMethod != null)
                Caption = CaptionMethod();
        }

        private IUICommandStatus GetStatus()
        {
            if (_invokeStatus == null)
                return UICommandStatus.Available;

            var result = _invokeStatus();
            return result as IUICommandStatus ?? UICommandStatus.Create(result is bool b && b);
        }
        private static object Invoke(object model, object target, MethodInfo method)
        {
            // A controller method gets the view model when it takes an argument.
            var arguments = method.GetParameters().Length > 0 ? new[] { model } : Array.Empty<object>();
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public void Execute() => ExecuteAsync(null).GetAwaiter().GetResult();
        public Task ExecuteAsync() => ExecuteAsync(null);
        public async Task<IUICommandResult> ExecuteAsync(object arguments)
        {
            var result = _invoke();
            switch (result)
            {
                case Task<IUICommandResult> resultTask:
                    return await resultTask;
                case Task task:
                    await task;
                    return null;
                default:
                    return result as IUICommandResult;
            }
        }
    }

    /// <summary>
    /// Settings of a list control, from UIList on the member.
    /// </summary>
    public class UIListControlSettings
    {
        public UIListViewType ViewType { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowMenu { get; set; }
        public bool ShowFind { get; set; }
        public bool ShowColumns { get; set; } = true;
        public bool AllowSorting { get; set; }
        public UIListSelectMode SelectMode { get; set; }
        public string FocusedItemMember { get; set; }
        public string SelectedItemsMember { get; set; }
        public string FiltersViewProperty { get; set; }
        public UIElementCommand EnterCommand { get; set; }
        public UIElementCommand InsertCommand { get; set; }
        public UIElementCommand DeleteCommand { get; set; }
        public bool RefreshWhenFocusedItemChanges { get; set; }
        /// <summary>
        /// The columns of the items, from UIListColumn on the item type's members.
        /// </summary>
        public List<FenraNix.UI.Controls.Lists.IListColumn> Columns { get; } = new List<FenraNix.UI.Controls.Lists.IListColumn>();
    }

    /// <summary>
    /// Settings of a tree control, from UITree (and UIList) on the member.
    /// </summary>
    public class UITreeControlSettings : UIListControlSettings
    {
        public string ChildNodesMember { get; set; }
        public string ParentMember { get; set; }
        public UIElementCommand InsertChildCommand { get; set; }
    }
}
