using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Models.Controls;
using FenraNix.UI.Design.ViewModels;
using FenraNix.UI.Design.Views;

namespace FenraNix.UI.Design.Models
{
    /// <summary>
    /// Reads a view model's UI annotations: its members become UIProperty entries (editor kind,
    /// group, layout, list and tree settings), its and its controllers' methods become commands,
    /// and both are laid out into the visual model of a window.
    /// </summary>
    public class UIModelResolver
    {
        private static readonly UICommandSection[] s_memberSections = { UICommandSection.ListMenu, UICommandSection.Collection, UICommandSection.ContextMenu, UICommandSection.SelectedItem, UICommandSection.RecordInstance };

        /// <summary>
        /// The name of a controller's method that applies its window's changes.
        /// </summary>
        internal const string ApplyMethodName = "OnApply";

        public UIPlatform Platform { get; }
        /// <summary>
        /// A command the view shows as its button (or in its window's menu): no member's.
        /// </summary>
        internal static bool IsViewButton(UIElementCommand x) => x.IsVisible && x.ContextMemberName == null && !s_memberSections.Contains(x.Section);
        /// <summary>
        /// The model being resolved.
        /// </summary>
        public UIModel Model { get; private set; }

        public UIModelResolver(UIPlatform platform)
        {
            Platform = platform;
        }

        /// <summary>
        /// Resolves the view model with its controllers (given, or made from UIController and
        /// UIFeatureController); the view model itself serves as the last controller.
        /// </summary>
        public UIWindowModel Resolve(object viewModel, params object[] controllers)
        {
            var type = viewModel.GetType();
            var caption = UIMemberDisplayDescriptorProvider.GetDescriptor(type).DisplayName;
            // Where no caption is annotated, a view model that overrides ToString gives its
            // window's text.
            var captionFromModel = caption == type.Name && type.GetMethod(nameof(ToString), Type.EmptyTypes)?.DeclaringType != typeof(object);
            var model = Model = new UIModel(viewModel)
            {
                Caption = captionFromModel ? viewModel.ToString() : caption,
                WindowType = type.GetCustomAttribute<UIWindowAttribute>(true)?.Type ?? UIWindowType.Window,
                Layout = type.GetCustomAttribute<UIWindowLayoutAttribute>(true)
            };

            var instances = controllers.Where(x => x != null).ToList();
            if (instances.Count == 0)
            {
                var controllerType = type.GetCustomAttribute<UIControllerAttribute>(true)?.ControllerType;
                if (controllerType != null)
                    instances.Add(controllerType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null) is ConstructorInfo ctor
                        ? ctor.Invoke(new[] { viewModel })
                        : Activator.CreateInstance(controllerType));
            }
            // A feature controller serves the view model it belongs to: it is made with the view
            // model when its constructor takes one.
            instances.AddRange(type.GetCustomAttributes<UIFeatureControllerAttribute>(true).Select(x =>
                x.ControllerType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null) is ConstructorInfo ctor
                    ? ctor.Invoke(new[] { viewModel })
                    : Activator.CreateInstance(x.ControllerType)));
            foreach (var instance in instances)
                model.Controllers.Add(new UIModelController(model, instance));
            model.Controllers.Add(new UIModelController(model, viewModel));
            foreach (var controller in model.Controllers)
                Inject(controller.Instance, viewModel, Platform);

            foreach (var controller in model.Controllers)
                FillCommands(controller);

            var descriptors = TypeDescriptorProvider.Default.CreateFromObject(viewModel).Properties
                .Select((x, i) => new UIModelPropertyDescriptor(x, i)).ToList();
            // A list the view model keeps to itself but annotates for the view is shown too (a
            // report view's layouts and variants).
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.GetCustomAttribute<UIListAttribute>(true) != null && x.GetIndexParameters().Length == 0))
                descriptors.Add(new UIModelPropertyDescriptor(ReflectionMemberDescriptor.CreateProperty(property), descriptors.Count));
            // A view model that annotates members for the view shows those alone; its other
            // members are its logic's (owners, providers, the window's handles).
            var annotatedOnly = descriptors.Any(IsAnnotated);
            foreach (var descriptor in descriptors)
            {
                if (IsBrowsable(descriptor) && !typeof(IUICommand).IsAssignableFrom(descriptor.Type) && (!annotatedOnly || IsAnnotated(descriptor)))
                    model.Properties.Add(CreateProperty(descriptor));
            }
            foreach (var command in model.MenuElements.Where(x => x.ContextMemberName != null))
                model.FindProperty(command.ContextMemberName)?.Commands.Add(command);

            return new UIWindowModel
            {
                Logic = model,
                Caption = model.Caption,
                CaptionFromModel = captionFromModel,
                WindowType = model.WindowType,
                Layout = model.Layout,
                Content = CreateContent(model)
            };
        }

        public UIProperty GetProperty(UIModelPropertyDescriptor descriptor) => Model.FindProperty(descriptor.Name);

        /// <summary>
        /// Sets the instance's UIInject members to the first of the values their type takes (the
        /// view model, the platform, the section); a member no value fits is left as it is.
        /// </summary>
        internal static void Inject(object instance, params object[] values)
        {
            foreach (var property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (property.CanWrite && property.GetCustomAttribute<UIInjectAttribute>(true) != null && values.FirstOrDefault(property.PropertyType.IsInstanceOfType) is object value)
                    property.SetValue(instance, value, null);
        }

        #region Commands

        /// <summary>
        /// The view model gives its UICommand methods, the methods with a Can + name or Get + name +
        /// Text method beside them, and UICommand members holding an IUICommand; a controller gives
        /// every public method of its own that is no status, icon or name method of another. A
        /// method named Can + command name is its status method unless StatusMethod names one.
        /// </summary>
        protected virtual void FillCommands(UIModelController controller)
        {
            var type = controller.Type;
            // A view model marked UIController without a type is its own controller.
            var isModel = controller.Instance == Model.Instance && type.GetCustomAttribute<UIControllerAttribute>(true) is not { ControllerType: null };
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => !x.IsSpecialName && !x.IsGenericMethodDefinition && x.GetBaseDefinition().DeclaringType != typeof(object))
                .ToList();

            var helpers = new HashSet<string>(methods.Select(x => x.GetCustomAttribute<UICommandAttribute>(true))
                .Where(x => x != null)
                .SelectMany(x => new[] { x.StatusMethod, x.IconMethod, x.DisplayNameMethod })
                .Where(x => x != null));
            // The annotations on a type or member, each with the names its text properties hold.
            IEnumerable<(object Attribute, string Name)> Named(MemberInfo member) => member.GetCustomAttributes(true).Where(x => x.GetType().Namespace == typeof(UICommandAttribute).Namespace)
                .SelectMany(a => a.GetType().GetProperties().Where(x => x.PropertyType == typeof(string)).Select(x => (a, x.GetValue(a, null) as string)));
            // Methods the type's annotations name (OnRefresh, OnMenuAttached...) are its event
            // handlers, no commands.
            foreach (var (_, name) in Named(type).Where(x => x.Name != null))
                helpers.Add(name);
            // A view model's own method that a member's annotations name as that member's handler
            // alone (its control's event handler, a list's add hidden from the model's users) is
            // the member's, no button of the view; one the view offers too (Ok, Add column) stays.
            var members = new Dictionary<string, string>();
            foreach (var property in isModel ? type.GetProperties(BindingFlags.Public | BindingFlags.Instance) : Array.Empty<PropertyInfo>())
                foreach (var (attribute, name) in Named(property))
                    if (methods.FirstOrDefault(x => x.Name == name) is MethodInfo handler && !members.ContainsKey(name)
                        && (attribute is UIControlCommandBindingAttribute || handler.GetCustomAttribute<EditorBrowsableAttribute>(true)?.State == EditorBrowsableState.Never))
                        members.Add(name, property.Name);

            foreach (var method in methods)
            {
                var attribute = method.GetCustomAttribute<UICommandAttribute>(true);
                // A view model's own method is a command when its status (Can + name) or caption
                // (Get + name + Text) method stands beside it; its other methods are its logic's.
                var text = methods.FirstOrDefault(x => x.Name == "Get" + method.Name + "Text" && x.GetParameters().Length == 0 && x.ReturnType == typeof(string));
                if (attribute == null && ((isModel && text == null && !methods.Any(x => x.Name == "Can" + method.Name)) || helpers.Contains(method.Name) || method.DeclaringType == typeof(object) || IsConventionStatusMethod(methods, method)))
                    continue;
                if (method.GetParameters().Length > (isModel ? 0 : 1) || method.GetParameters().Any(x => !x.ParameterType.IsInstanceOfType(Model.Instance)))
                    continue;

                var statusName = attribute?.StatusMethod ?? "Can" + method.Name;
                // An asynchronous command's status method is named after the command without Async.
                var status = methods.FirstOrDefault(x => x.Name == statusName) ?? (attribute?.StatusMethod == null ? methods.FirstOrDefault(x => x.Name + "Async" == statusName) : null);
                var command = CreateCommand(controller, method.Name, method, attribute);
                // A controller's OnApply applies the window's changes: it is the window's Apply
                // (its success command, the OK, applies them too).
                if (!isModel && attribute == null && method.Name == ApplyMethodName)
                    command.Caption = "Apply";
                if (command.ContextMemberName == null && members.TryGetValue(method.Name, out var member))
                    command.ContextMemberName = member;
                if (attribute == null && text?.Invoke(controller.Instance, null) is string caption)
                    command.Caption = caption;
                command.Command = new UIMethodCommand(Model.Instance, controller.Instance, method, status)
                {
                    Caption = command.Caption,
                    Behavior = command.Behavior,
                    Icon = GetIcon(controller, methods.FirstOrDefault(x => x.Name == attribute?.IconMethod && x.GetParameters().Length == 0))
                        ?? UIMemberDisplayDescriptorProvider.GetDescriptor(method).GetImage()
                };
                Model.MenuElements.Add(command);
            }

            if (controller.Instance is ICustomTypeDescriptorProvider provider && !isModel)
                FillDescriptorCommands(controller, provider.GetTypeDescriptor());

            if (!isModel)
                return;

            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => typeof(IUICommand).IsAssignableFrom(x.PropertyType)))
            {
                var attribute = property.GetCustomAttribute<UICommandAttribute>(true);
                if (attribute == null || property.GetIndexParameters().Length > 0)
                    continue;

                var command = CreateCommand(controller, property.Name, property, attribute);
                command.Command = (IUICommand)property.GetValue(Model.Instance, null);
                if (command.Command != null)
                    Model.MenuElements.Add(command);
            }
        }
        /// <summary>
        /// A controller that describes itself gives the UICommand methods of its descriptor, with
        /// the status, icon and caption methods they name (the caption read again on refresh).
        /// </summary>
        private void FillDescriptorCommands(UIModelController controller, ITypeDescriptor descriptor)
        {
            IMethodDescriptor Find(string name) => name == null ? null : descriptor.Methods.FirstOrDefault(x => x.Name == name);
            var groups = new Dictionary<string, UICommandGroup>();

            foreach (var method in descriptor.Methods)
            {
                var attribute = method.Attributes.OfType<UICommandAttribute>().FirstOrDefault();
                if (attribute == null)
                    continue;

                var caption = Find(attribute.DisplayNameMethod)?.Invoke(controller.Instance, Array.Empty<object>()) as string;
                Model.MenuElements.Add(new UIElementCommand(controller)
                {
                    Name = method.Name,
                    Caption = caption ?? method.Name,
                    ContextMemberName = attribute.Property,
                    Section = attribute.Section,
                    Behavior = attribute.Behavior,
                    Key = attribute.Shortcut != UIKey.None ? attribute.Shortcut : attribute.Key,
                    Order = attribute.Order,
                    Group = GetCommandGroup(controller, descriptor, method.Attributes.OfType<UIGroupAttribute>().FirstOrDefault()?.Name, groups),
                    Command = new UIMethodCommand(controller.Instance, method, Find(attribute.StatusMethod))
                    {
                        Caption = caption ?? method.Name,
                        CaptionMethod = Find(attribute.DisplayNameMethod) is IMethodDescriptor display ? () => display.Invoke(controller.Instance, Array.Empty<object>()) as string ?? method.Name : null,
                        Behavior = attribute.Behavior,
                        Icon = Find(attribute.IconMethod)?.Invoke(controller.Instance, Array.Empty<object>())
                    }
                });
            }
        }
        /// <summary>
        /// The command tree's group a descriptor's command names: the descriptor's member of that
        /// name, captioned by its value, in the group its own UIGroup names; null for none.
        /// </summary>
        private static UICommandGroup GetCommandGroup(UIModelController controller, ITypeDescriptor descriptor, string name, Dictionary<string, UICommandGroup> groups)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (groups.TryGetValue(name, out var group))
                return group;
            var property = descriptor.Properties.FirstOrDefault(x => x.Name == name);
            if (property == null)
                return null;

            groups[name] = group = new UICommandGroup
            {
                Name = name,
                Caption = property.Getter(controller.Instance) as string,
                Order = property.Attributes.OfType<UIOrderAttribute>().FirstOrDefault()?.Order ?? 0,
                Section = property.Attributes.OfType<UICommandSectionAttribute>().FirstOrDefault()?.Section ?? UICommandSection.None
            };
            group.Parent = GetCommandGroup(controller, descriptor, property.Attributes.OfType<UIGroupAttribute>().FirstOrDefault()?.Name, groups);
            return group;
        }
        /// <summary>
        /// The icon the command's IconMethod gives when the button is made; none when the model is
        /// not ready for it yet (a new item without its data).
        /// </summary>
        private static object GetIcon(UIModelController controller, MethodInfo iconMethod)
        {
            try
            {
                return iconMethod?.Invoke(controller.Instance, null);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }
        private static bool IsConventionStatusMethod(List<MethodInfo> methods, MethodInfo method)
        {
            return method.Name.StartsWith("Can", StringComparison.Ordinal) && methods.Any(x => x.Name == method.Name.Substring(3) || x.Name == method.Name.Substring(3) + "Async");
        }
        private static UIElementCommand CreateCommand(UIModelController controller, string name, MemberInfo member, UICommandAttribute attribute)
        {
            return new UIElementCommand(controller)
            {
                Name = name,
                Caption = UIMemberDisplayDescriptorProvider.GetDescriptor(member).DisplayName,
                ContextMemberName = attribute?.Property,
                Section = attribute?.Section ?? UICommandSection.None,
                Behavior = attribute?.Behavior ?? UICommandBehavior.Default,
                Key = attribute == null ? UIKey.None : attribute.Shortcut != UIKey.None ? attribute.Shortcut : attribute.Key,
                Order = attribute?.Order ?? 0,
                IsVisible = member.GetCustomAttribute<BrowsableAttribute>(true)?.Browsable != false && member.GetCustomAttribute<UIBrowsableAttribute>(true)?.Browsable != false
            };
        }

        #endregion
        #region Properties

        private static bool IsAnnotated(UIModelPropertyDescriptor descriptor) => descriptor.Attributes.Any(x => x.GetType().Namespace == typeof(UIGroupAttribute).Namespace);

        /// <summary>
        /// Members hidden by UIBrowsable(false), or by Browsable(false) when not annotated for the
        /// view, and members the view engine injects (UIInject), are not shown.
        /// </summary>
        protected virtual bool IsBrowsable(UIModelPropertyDescriptor descriptor)
        {
            return (descriptor.GetAttribute<BrowsableAttribute>()?.Browsable != false || IsAnnotated(descriptor)) && descriptor.GetAttribute<UIBrowsableAttribute>()?.Browsable != false
                && descriptor.GetAttribute<UIInjectAttribute>() == null;
        }

        protected virtual UIProperty CreateProperty(UIModelPropertyDescriptor descriptor)
        {
            var group = descriptor.GetAttribute<UIGroupAttribute>();
            var layout = descriptor.GetAttribute<UILayoutAttribute>();
            var property = new UIProperty(descriptor)
            {
                DisplayName = UIMemberDisplayDescriptorProvider.GetDescriptor(descriptor.Property).DisplayName,
                Group = group?.Name?.Trim('/'),
                IsTabGroup = group?.IsTab == true,
                Layout = layout,
                Order = descriptor.GetAttribute<UIOrderAttribute>()?.Order ?? (layout == null ? 0 : layout.Order >= 0 ? layout.Order : layout.DeclarationOrder),
                Access = descriptor.GetAttribute<UIAccessAttribute>(),
                ReadOnly = !descriptor.CanWrite || descriptor.GetAttribute<ReadOnlyAttribute>()?.IsReadOnly == true,
                Kind = GetControlKind(descriptor)
            };
            Model.Properties.Add(property);
            try
            {
                switch (property.Kind)
                {
                    case UIControlKind.List:
                        FillPropertyControlAsList(property, descriptor);
                        break;
                    case UIControlKind.Tree:
                        FillPropertyControlAsTree(property, descriptor);
                        break;
                }
            }
            finally
            {
                Model.Properties.Remove(property);
            }

            var label = descriptor.GetAttribute<UILabelAttribute>();
            property.ShowLabel = label?.Show ?? !(property.Kind == UIControlKind.List || property.Kind == UIControlKind.Tree || property.Kind == UIControlKind.Instance || property.Kind == UIControlKind.Boolean || property.Kind == UIControlKind.MultiWorkspace || property.Kind == UIControlKind.Workspace);
            return property;
        }

        /// <summary>
        /// The editor of a member: its annotation first, then its type.
        /// </summary>
        protected internal virtual UIControlKind GetControlKind(UIModelPropertyDescriptor descriptor)
        {
            if (descriptor.GetAttribute<UIEditorAttribute>() != null)
                return UIControlKind.Custom;
            if (descriptor.GetAttribute<UIMultiWorkspaceAttribute>() != null)
                return UIControlKind.MultiWorkspace;
            if (descriptor.GetAttribute<UIWorkspaceAttribute>() != null)
                return UIControlKind.Workspace;
            if (descriptor.GetAttribute<UITreeAttribute>() != null || descriptor.GetAttribute<UIListAttribute>()?.ViewType == UIListViewType.Tree)
                return UIControlKind.Tree;
            if (descriptor.GetAttribute<UIListAttribute>() != null)
                return UIControlKind.List;
            if (descriptor.GetAttribute<UIDictionaryAttribute>() != null)
                return UIControlKind.Dictionary;
            if (descriptor.GetAttribute<UIStaticAttribute>() != null)
                return UIControlKind.Static;
            if (descriptor.GetAttribute<UITextAttribute>() != null)
                return UIControlKind.Text;
            if (descriptor.GetAttribute<UIFileAttribute>() != null)
                return UIControlKind.File;
            if (descriptor.GetAttribute<UIProgressAttribute>() != null)
                return UIControlKind.Progress;
            if (descriptor.GetAttribute<UIWebSourceAttribute>() != null)
                return UIControlKind.Web;
            if (descriptor.GetAttribute<UICrumbBarAttribute>() != null)
                return UIControlKind.CrumbBar;
            if (descriptor.GetAttribute<UIButtonsAttribute>() != null)
                return UIControlKind.Buttons;
            if (descriptor.GetAttribute<UITabsAttribute>() != null)
                return UIControlKind.Tabs;
            if (descriptor.GetAttribute<UIStringAttribute>() != null)
                return UIControlKind.String;
            if (descriptor.GetAttribute<UINumericAttribute>() != null)
                return UIControlKind.Numeric;
            if (descriptor.GetAttribute<UIDateTimeAttribute>() != null)
                return UIControlKind.DateTime;
            // A member marked UIControl holds a control, whatever type it is declared as.
            if (descriptor.GetAttribute<UIControlAttribute>() != null)
                return UIControlKind.Instance;

            var type = Nullable.GetUnderlyingType(descriptor.Type) ?? descriptor.Type;
            if (type == typeof(string))
                return UIControlKind.String;
            if (type == typeof(bool))
                return UIControlKind.Boolean;
            if (type.IsEnum)
                return UIControlKind.Dictionary;
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                return UIControlKind.DateTime;
            if (type == typeof(TimeSpan))
                return UIControlKind.TimeSpan;
            if ((type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr)) || type == typeof(decimal))
                return UIControlKind.Numeric;
            if (UIPlatformUtils.IsImageType?.Invoke(type) == true)
                return UIControlKind.Image;
            if (typeof(IEnumerable).IsAssignableFrom(type))
                return UIControlKind.List;
            if (type.IsClass && type != typeof(object))
                return UIControlKind.Instance;
            return UIControlKind.Text;
        }

        protected virtual void FillPropertyControlAsList(UIProperty property, UIModelPropertyDescriptor descriptor)
        {
            var resolver = Platform?.GetControlSettingsResolver<ListControlSettingsResolver>() ?? new ListControlSettingsResolver();
            property.Control = resolver.ResolveInternal(this, descriptor, descriptor.GetAttribute<UIListAttribute>());
        }
        protected virtual void FillPropertyControlAsTree(UIProperty property, UIModelPropertyDescriptor descriptor)
        {
            var resolver = Platform?.GetControlSettingsResolver<TreeControlSettingsResolver>() ?? new TreeControlSettingsResolver();
            property.Control = resolver.ResolveInternal(this, descriptor, descriptor.GetAttribute<UITreeAttribute>());
        }

        #endregion
        #region Layout

        private sealed class GroupNode
        {
            public string Name;
            public UIProperty Header;
            public bool IsTabs;
            public readonly List<object> Items = new List<object>();
        }

        /// <summary>
        /// Groups: a UIGroup path ("Tabs/General") nests named groups; a member whose name other
        /// members use as their group is that group's header (its value the caption), placed
        /// where its own UIGroup and UILayout say. A UIGroup with isTab makes the group it names
        /// show its child groups as tabs. Commands of the view end the content as buttons.
        /// </summary>
        protected virtual UIVisualModel CreateContent(UIModel model)
        {
            var root = new GroupNode();
            var nodes = new Dictionary<string, GroupNode>();
            var headers = new HashSet<string>(model.Properties.Where(x => x.Group != null && x.Group.IndexOf('/') < 0).Select(x => x.Group));

            GroupNode GetNode(string path)
            {
                if (string.IsNullOrEmpty(path))
                    return root;
                if (nodes.TryGetValue(path, out var node))
                    return node;

                var index = path.LastIndexOf('/');
                var name = path.Substring(index + 1);
                node = nodes[path] = new GroupNode { Name = name };
                var header = index < 0 ? model.FindProperty(name) : null;
                if (header != null && header.Group != path)
                    node.Header = header;
                else
                    GetNode(index < 0 ? null : path.Substring(0, index)).Items.Add(node);
                return node;
            }

            var order = model.Type.GetCustomAttribute<UIGroupOrderAttribute>(true)?.Groups ?? Array.Empty<string>();
            foreach (var path in order)
                GetNode(path.Trim('/'));

            foreach (var property in model.Properties)
            {
                var parent = GetNode(property.Group);
                if (property.IsTabGroup)
                    parent.IsTabs = true;

                if (headers.Contains(property.Name) && property.Group != property.Name)
                {
                    parent.Items.Add(GetNode(property.Name));
                }
                else
                    parent.Items.Add(property);
            }

            var content = CreateGroupContent(model, root);
            var buttons = model.MenuElements.Where(IsViewButton).OrderBy(x => x.Order).ToList();
            if (buttons.Count == 0)
                return content;

            var wrap = new UIWrapLayoutModel { Direction = UIWrapDirection.Right, AutoSize = true };
            wrap.Children.AddRange(buttons.Select(x => new UIButtonModel { Command = x }));
            var stack = new UIStackLayoutModel();
            stack.Children.Add(content);
            stack.Children.Add(wrap);
            return stack;
        }

        private UIVisualModel CreateGroupContent(UIModel model, GroupNode node)
        {
            var items = node.Items.Distinct().Where(x => !HoldsNothing(x)).Select((x, i) => (Item: x, Index: i)).OrderBy(x => GetOrder(x.Item)).ThenBy(x => x.Index).Select(x => x.Item).ToList();
            if (node.IsTabs)
            {
                var pages = new UIMultiPageModel();
                foreach (var item in items)
                    pages.Pages.Add(new UIContentPageModel { Caption = GetCaption(model, item), Content = item is GroupNode g ? CreateGroupContent(model, g) : CreateItem(model, item) });
                return pages;
            }

            var layouts = items.Select(GetLayout).ToList();
            if (layouts.Any(x => x != null && (x.Row >= 0 || x.Column >= 0)))
                return CreateGrid(model, items, layouts);

            if (items.Count == 1)
                return CreateItem(model, items[0]);

            var stack = new UIStackLayoutModel();
            stack.Children.AddRange(items.Select(x => CreateItem(model, x)));
            return stack;
        }

        /// <summary>
        /// Rows and columns as UILayout places the items; items without a place take the next
        /// rows. Rows are Auto (a list's or tree's Star: it takes the rest of the height) and
        /// columns Star unless a size mode says otherwise.
        /// </summary>
        private UIGridLayoutModel CreateGrid(UIModel model, List<object> items, List<UILayoutAttribute> layouts)
        {
            var grid = new UIGridLayoutModel();
            var cells = new List<(UIGridLayoutCell Cell, UILayoutAttribute Layout)>();
            var nextRow = layouts.Where(x => x != null && x.Row >= 0).Select(x => x.Row + Math.Max(1, x.RowSpan)).DefaultIfEmpty(0).Max();
            for (var i = 0; i < items.Count; i++)
            {
                var layout = layouts[i];
                var cell = new UIGridLayoutCell
                {
                    Row = layout != null && layout.Row >= 0 ? layout.Row : layout != null && layout.Column >= 0 ? 0 : nextRow++,
                    Column = layout != null && layout.Column >= 0 ? layout.Column : 0,
                    RowSpan = Math.Max(1, layout?.RowSpan ?? 1),
                    ColumnSpan = Math.Max(1, layout?.ColumnSpan ?? 1),
                    Content = CreateItem(model, items[i])
                };
                grid.Children.Add(cell);
                cells.Add((cell, layout));
            }

            var rows = cells.Max(x => x.Cell.Row + x.Cell.RowSpan);
            var columns = cells.Max(x => x.Cell.Column + x.Cell.ColumnSpan);
            for (var r = 0; r < rows; r++)
            {
                var layout = cells.Where(x => x.Cell.Row == r && x.Layout != null && x.Layout.RowSizeMode != SizeMode.Default).Select(x => x.Layout).FirstOrDefault();
                var fill = cells.Any(x => x.Cell.Row == r && items[cells.IndexOf(x)] is UIProperty p && (p.Kind == UIControlKind.List || p.Kind == UIControlKind.Tree));
                grid.RowDefinitions.Add(GetLength(layout?.RowSizeMode ?? SizeMode.Default, layout?.RowSize ?? 0, fill ? GridUnitType.Star : GridUnitType.Auto));
            }
            for (var c = 0; c < columns; c++)
            {
                var layout = cells.Where(x => x.Cell.Column == c && x.Layout != null && x.Layout.ColumnSizeMode != SizeMode.Default).Select(x => x.Layout).FirstOrDefault();
                grid.ColumnDefinitions.Add(GetLength(layout?.ColumnSizeMode ?? SizeMode.Default, layout?.ColumnSize ?? 0, GridUnitType.Star));
            }
            grid.AutoSize = grid.RowDefinitions.All(x => x.UnitType != GridUnitType.Star);
            return grid;
        }
        private static UIGridLength GetLength(SizeMode mode, float size, GridUnitType defaultType)
        {
            switch (mode)
            {
                case SizeMode.Absolute:
                case SizeMode.AbsoluteMax:
                case SizeMode.Absolute100:
                    return new UIGridLength { UnitType = GridUnitType.Pixel, Value = mode == SizeMode.Absolute100 && size <= 0 ? 100 : size };
                // A stretched row or column given a size has that size, the rows of lists sharing
                // the rest (the layout designer's Rows and Columns above its Children).
                case SizeMode.Stretch when size > 0:
                    return new UIGridLength { UnitType = GridUnitType.Pixel, Value = size };
                case SizeMode.Fill:
                case SizeMode.AutoFill:
                case SizeMode.FillParent:
                case SizeMode.Stretch:
                case SizeMode.Expand:
                    return new UIGridLength { UnitType = GridUnitType.Star, Value = size > 0 ? size : 1 };
                case SizeMode.Auto:
                case SizeMode.AutoSize:
                case SizeMode.Fit:
                    return new UIGridLength { UnitType = GridUnitType.Auto };
                default:
                    return new UIGridLength { UnitType = defaultType, Value = defaultType == GridUnitType.Star ? 1 : 0 };
            }
        }

        private UIVisualModel CreateItem(UIModel model, object item)
        {
            if (item is GroupNode node)
            {
                var content = CreateGroupContent(model, node);
                return node.IsTabs ? content : new UIGroupViewModel { Caption = GetCaption(model, node), Content = content, Id = node.Name };
            }

            var property = (UIProperty)item;
            var control = new UIDataControlModel { Property = property, Id = property.Name };
            if (property.Control is ListControlSettings settings)
            {
                if (settings.ViewType == UIListViewType.Details || settings.ViewType == UIListViewType.Detail || UIViewResolver.ShowsFocusedItemDetails(settings))
                    return new UICollectionMasterDetailViewModel { Content = control, CollectionMemberModel = control, CollectionSettings = settings };
                if (settings.FiltersViewProperty != null)
                    return new UICollectionWithFiltersViewModel { Content = control, FilterViewProperty = settings.FiltersViewProperty };
            }
            // The member's Header, CommandBar and Editor commands are buttons on its right, its Top
            // commands a row of buttons above it and its Bottom commands one below it; Browsable
            // keeps a member's command out of menus only.
            var buttons = property.Commands.Where(x => x.Section == UICommandSection.Header || x.Section == UICommandSection.CommandBar || x.Section == UICommandSection.Editor).OrderBy(x => x.Order).ToList();
            var top = CreateButtonsRow(property, UICommandSection.Top);
            var bottom = CreateButtonsRow(property, UICommandSection.Bottom);
            if (buttons.Count == 0 && top == null && bottom == null)
                return control;
            if (buttons.Count == 0)
                return CreateColumn(property, top, control, bottom);
            // A list or tree with its buttons beside it takes the rest of the height, as in a column.
            var grid = new UIGridLayoutModel { AutoSize = property.Kind != UIControlKind.List && property.Kind != UIControlKind.Tree };
            grid.RowDefinitions.Add(new UIGridLength { UnitType = GridUnitType.Auto });
            grid.ColumnDefinitions.Add(new UIGridLength { UnitType = GridUnitType.Star, Value = 1 });
            grid.Children.Add(new UIGridLayoutCell { Content = control });
            foreach (var button in buttons)
            {
                grid.ColumnDefinitions.Add(new UIGridLength { UnitType = GridUnitType.Auto });
                grid.Children.Add(new UIGridLayoutCell { Column = grid.ColumnDefinitions.Count - 1, Content = new UIButtonModel { Command = button } });
            }
            return CreateColumn(property, top, grid, bottom);
        }
        /// <summary>
        /// The member's commands of the section as one row of buttons, as the view's own are;
        /// null when it has none.
        /// </summary>
        private static UIWrapLayoutModel CreateButtonsRow(UIProperty property, UICommandSection section)
        {
            var buttons = property.Commands.Where(x => x.Section == section).OrderBy(x => x.Order).ToList();
            if (buttons.Count == 0)
                return null;
            var wrap = new UIWrapLayoutModel { Direction = UIWrapDirection.Right, AutoSize = true };
            wrap.Children.AddRange(buttons.Select(x => new UIButtonModel { Command = x }));
            return wrap;
        }
        /// <summary>
        /// The member's control with its Top buttons above and its Bottom buttons below; a list or
        /// tree takes the rest of the height.
        /// </summary>
        private static UIVisualModel CreateColumn(UIProperty property, UIVisualModel top, UIVisualModel control, UIVisualModel bottom)
        {
            if (top == null && bottom == null)
                return control;
            var fill = property.Kind == UIControlKind.List || property.Kind == UIControlKind.Tree;
            var grid = new UIGridLayoutModel();
            grid.ColumnDefinitions.Add(new UIGridLength { UnitType = GridUnitType.Star, Value = 1 });
            foreach (var row in new[] { top, control, bottom }.Where(x => x != null))
            {
                grid.RowDefinitions.Add(row == control && fill ? new UIGridLength { UnitType = GridUnitType.Star, Value = 1 } : new UIGridLength { UnitType = GridUnitType.Auto });
                grid.Children.Add(new UIGridLayoutCell { Row = grid.RowDefinitions.Count - 1, Content = row });
            }
            grid.AutoSize = !fill;
            return grid;
        }
        private static string GetCaption(UIModel model, object item)
        {
            if (item is UIProperty property)
                return property.DisplayName;

            var node = (GroupNode)item;
            return node.Header?.GetValue(model.Instance) as string ?? node.Header?.DisplayName ?? node.Name;
        }
        /// <summary>
        /// A group with nothing in it, and a member that declares a group (a nameless UIGroup, or a
        /// tab of the group its UIGroup names) that no member uses, hold nothing: they are not drawn.
        /// </summary>
        private static bool HoldsNothing(object item) => item is GroupNode node ? node.Items.All(HoldsNothing) : item is UIProperty property && (property.IsTabGroup || property.GetAttribute<UIGroupAttribute>() is { Name: null });
        private static UILayoutAttribute GetLayout(object item) => (item as UIProperty ?? (item as GroupNode)?.Header)?.Layout;
        private static int GetOrder(object item) => (item as UIProperty ?? (item as GroupNode)?.Header)?.Order ?? 0;

        #endregion
    }
}
