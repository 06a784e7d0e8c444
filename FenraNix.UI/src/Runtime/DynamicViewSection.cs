using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Windows;
using FenraNix.Utils;

namespace FenraNix.UI.Runtime
{
    /// <summary>
    /// What controls of a view ask of the section that shows them.
    /// </summary>
    public interface ISectionController
    {
        UIAppContext AppContext { get; }
        /// <summary>
        /// Carries out a link or command result; the result is the answer of a question (bool?).
        /// </summary>
        Task<object> ExecuteLinkAsync(object link, object caller = null);
        void RegisterToolTip(object control);
        void RequestRefresh();
        /// <summary>
        /// A refresh asked from another thread: it runs in the section's app context.
        /// </summary>
        void RefreshRequestedFromBackground();
        Task ShowExceptionAsync(Exception exception);
    }

    public interface IDynamicViewManager
    {
        object Source { get; set; }
        bool ReadOnly { get; set; }
        DynamicViewSection Root { get; }
    }

    /// <summary>
    /// Shows the view of a source (a view model or UIModelContext) in a container, or as a
    /// window of its own (container null), through its root section.
    /// </summary>
    public class DynamicViewManager : IDynamicViewManager, IDisposable
    {
        private static readonly ConditionalWeakTable<object, DynamicViewManager> s_windows = new ConditionalWeakTable<object, DynamicViewManager>();
        private DynamicViewSection _root;

        public UIPlatform Platform { get; }
        public ControlManager ControlManager => Platform.ControlManager;
        public object Container { get; }
        public UIViewModelResolverSettings Settings { get; }
        public DynamicViewSection Root => _root ?? (_root = CreateSection(null, Container));
        public bool ReadOnly { get => Root.ReadOnly; set => Root.ReadOnly = value; }

        /// <summary>
        /// The section whose view holds the control with the id, and that control; null when no
        /// view has it.
        /// </summary>
        public (DynamicViewSection section, object control)? GetSectionWithControl(string id)
        {
            foreach (var section in Root.Recursive(x => x.Sections))
                foreach (var control in section.View?.Controls ?? new List<UIViewControl>())
                    if (ControlManager.GetId(control.Control) == id)
                        return (section, control.Control);
            return null;
        }
        /// <summary>
        /// Cancels the section's window: closes it as its close button would.
        /// </summary>
        public Task ExecuteCancelCoreAsync(DynamicViewSection section)
        {
            var window = section.Window;
            if (window != null)
                UIAppContext.Current?.CloseWindow(window);
            return Task.CompletedTask;
        }
        public object Source
        {
            get => _root?.Source;
            set
            {
                Root.SetSource(value);
                if (Root.Content is IWindow window && !s_windows.TryGetValue(window, out _))
                    s_windows.Add(window, this);
            }
        }

        public DynamicViewManager(object container)
            : this(container, UIPlatform.Current, new UIViewModelResolverSettings())
        {
        }
        public DynamicViewManager(object container, UIPlatform platform, UIViewModelResolverSettings settings)
        {
            Container = container;
            Platform = platform;
            Settings = settings;
        }

        internal static DynamicViewManager FindByWindow(object window) => window != null && s_windows.TryGetValue(window, out var manager) ? manager : null;

        internal DynamicViewSection CreateSection(DynamicViewSection parent, object container)
        {
            var section = Platform.CreateDynamicViewSection();
            section.Initialize(this, parent, container);
            return section;
        }

        public void Dispose()
        {
            _root?.Clear();
        }
    }

    /// <summary>
    /// A view with its view model and controllers inside a container: binds editors to members,
    /// buttons and keys to commands, shows partial views of members in sub-sections, and keeps
    /// command states, UIAccess visibility and data-state colours current.
    /// </summary>
    public class DynamicViewSection : ISectionController
    {
        private readonly List<Action> _unbind = new List<Action>();
        private bool _initialized;
        private bool _updating;
        private bool _validating;
        private bool _rebuilding;
        private bool _rebuildPosted;
        private MenuSource _menu;
        private Controls.Features.IToolTipManager _toolTips;

        public DynamicViewManager Manager { get; private set; }
        /// <summary>
        /// The app context the section was created in.
        /// </summary>
        public UIAppContext AppContext { get; } = UIAppContext.Current;
        public DynamicViewSection Parent { get; private set; }
        public DynamicViewSection Root => Parent?.Root ?? this;
        public List<DynamicViewSection> Sections { get; } = new List<DynamicViewSection>();
        public object Container { get; private set; }
        public UIView View { get; private set; }
        public object Content => View?.Content;
        public object Source { get; private set; }
        public object ViewModel => View?.Model.Logic.Instance;
        public IWindow Window => Root.Content as IWindow ?? Root.Container as IWindow;
        /// <summary>
        /// The control with a menu whose menu a sub-section's view is (a workspace's window).
        /// </summary>
        internal IControlWithMenu MenuHolder { get; set; }
        /// <summary>
        /// The section shows a page list's item: its page is captioned by the item's text.
        /// </summary>
        internal bool CaptionFromItem { get; set; }
        /// <summary>
        /// What shows the view's menu: a window the view made, or the menu holder.
        /// </summary>
        private IControlWithMenu Menu => Parent == null ? Content as IControlWithMenu : MenuHolder;
        public bool ReadOnly { get; set; }
        public bool IsViewInitializing { get; private set; }
        public bool IsTopViewInitializing => IsViewInitializing && Parent == null;
        public bool IsDataPreparing { get; private set; }
        public bool IsPendingFocusRestore { get; protected set; }
        public DateTime ViewReplaceStart { get; private set; }

        internal void Initialize(DynamicViewManager manager, DynamicViewSection parent, object container)
        {
            Manager = manager;
            Parent = parent;
            Container = container;
        }

        #region View

        public void SetSource(object source)
        {
            if (View != null && ReferenceEquals(Source, source))
                return;

            if (!_initialized)
            {
                _initialized = true;
                OnInitializing();
            }

            Source = source;
            ViewReplaceStart = DateTime.Now;
            IsViewInitializing = true;
            try
            {
                OnCurrentViewChanging();
                if (View != null)
                {
                    OnCurrentViewPrepareRemoving();
                    OnCurrentViewRemoving();
                    Clear();
                }

                if (source != null)
                {
                    if (!_rebuilding)
                        Call<UIViewEventsAttribute>((source as UIModelContext)?.ViewModel ?? source, x => x.OnViewCreating);
                    var settings = Parent == null ? Manager.Settings : new UIViewModelResolverSettings { MenuHolder = MenuHolder };
                    View = Manager.Platform.ViewModelResolver.Resolve(Manager.Platform, source, settings);
                    SetMember(ViewModel, ViewModel.GetType().GetCustomAttribute<UIViewAttribute>(true)?.ViewInstanceProperty, Content);
                    IsDataPreparing = true;
                    try
                    {
                        Bind();
                    }
                    finally
                    {
                        IsDataPreparing = false;
                    }
                    View.RestoreLayoutState();

                    if (Container != null && Content != null)
                    {
                        if (Container is IContentControl contentControl)
                            contentControl.Content = Content;
                        else
                            Manager.ControlManager.InsertChild(Container, Content, null);
                    }
                    if (!_rebuilding)
                        Call<UIViewEventsAttribute>(ViewModel, x => x.OnViewCreated);
                }

                OnCurrentViewChanged();
            }
            finally
            {
                IsViewInitializing = false;
            }
        }

        /// <summary>
        /// The view of the source built again, as its description now gives it; the model is not
        /// told of a view destroyed and created (it keeps being shown).
        /// </summary>
        private void Rebuild()
        {
            var source = Source;
            Source = null;
            _rebuilding = true;
            try
            {
                SetSource(source);
            }
            finally
            {
                _rebuilding = false;
            }
        }

        /// <summary>
        /// Drops the view: unbinds it, clears the sub-sections and takes the content out of the
        /// container.
        /// </summary>
        internal void Clear()
        {
            if (View != null)
            {
                if (!_rebuilding)
                    Call<UIViewEventsAttribute>(ViewModel, x => x.OnViewDestroyed);
                SetMember(ViewModel, ViewModel.GetType().GetCustomAttribute<UIViewAttribute>(true)?.ViewInstanceProperty, null);
            }
            foreach (var unbind in _unbind)
                unbind();
            _unbind.Clear();
            foreach (var section in Sections)
                section.Clear();
            Sections.Clear();

            if (View != null && Container != null && Content != null)
            {
                if (Container is IContentControl contentControl)
                    contentControl.Content = null;
                else
                    Manager.ControlManager.RemoveChild(Container, Content);
            }
            View = null;
        }

        protected virtual void OnInitializing()
        {
        }
        protected virtual void OnCurrentViewChanging()
        {
        }
        protected virtual void OnCurrentViewPrepareRemoving()
        {
        }
        protected virtual void OnCurrentViewRemoving()
        {
        }
        protected virtual void OnCurrentViewChanged()
        {
            if (View != null)
                Refresh();
        }

        #endregion
        #region Binding

        private void Bind()
        {
            var model = ViewModel;
            // The model's and its controllers' UIInject members of the section's type get the
            // section that shows them.
            foreach (var controller in View.Model.Logic.Controllers)
                Design.Models.UIModelResolver.Inject(controller.Instance, this);
            foreach (var binding in View.PropertyBindings)
                BindProperty(binding.Key, binding.Value);

            foreach (var binding in View.CommandBindings)
            {
                var command = binding.Value;
                if (binding.Key is IButton button)
                {
                    EventHandler click = (s, e) => _ = ExecuteCommandAsync(command, s);
                    button.Click += click;
                    _unbind.Add(() => button.Click -= click);
                }
            }

            // Commands the view resolver left for the menu (bound to no control) become its menu
            // buttons, a menu section per command section, commands without one being the
            // window's tools; Refresh publishes the menu.
            _menu = null;
            if (Menu != null)
            {
                _menu = new MenuSource();
                for (var i = 0; i < View.CommandBindings.Count; i++)
                {
                    var command = View.CommandBindings[i].Value;
                    if (View.CommandBindings[i].Key == null)
                        View.CommandBindings[i] = new KeyValuePair<object, UIElementCommand>(new MenuSourceButton(command.Caption, (command.Command as IUIMenuItem)?.Icon, caller => _ = ExecuteCommandAsync(command, caller)), command);
                }
                foreach (var section in View.CommandBindings.Where(x => x.Key is MenuSourceButton).GroupBy(x => x.Value.Section == UICommandSection.None || x.Value.Section == UICommandSection.Default ? UICommandSection.Tools : x.Value.Section))
                    _menu.Sections.Add(new MenuSourceSection(section.Key, GetMenuItems(section)));

                // Controllers hear of the menu that shows their commands (UIControllerEvents).
                var controllers = View.Model.Logic.Controllers.Select(x => x.Instance).ToList();
                foreach (var controller in controllers)
                {
                    Call<UIControllerEventsAttribute>(controller, x => x.OnMenuAttaching);
                    Call<UIControllerEventsAttribute>(controller, x => x.OnMenuAttached);
                }
                _unbind.Add(() => controllers.ForEach(x => Call<UIControllerEventsAttribute>(x, y => y.OnMenuDetached)));
            }

            foreach (var partial in View.Partials)
            {
                var section = Manager.CreateSection(this, partial.Value);
                Sections.Add(section);
                section.SetSource(View.Model.Logic.FindProperty(partial.Key)?.GetValue(model) ?? GetMemberValue(model, partial.Key));
            }
            // Template partials show the view of the value the template's member gives.
            foreach (var partial in View.Controls.OfType<UIViewPartial>().ToList())
            {
                var section = Manager.CreateSection(this, partial.Control);
                Sections.Add(section);
                section.SetSource(partial.Source);
            }

            BindEvents(model);

            if (model is INotifyPropertyChanged notify)
            {
                // A change made on another thread (a background import) is shown on the view's.
                PropertyChangedEventHandler changed = (s, e) =>
                {
                    // A model that describes itself tells by a change of all its members that its
                    // description may be another: its view is built again, once the change is done,
                    // and once for the changes told before then.
                    if (string.IsNullOrEmpty(e.PropertyName) && model is ICustomTypeDescriptorProvider && Container != null)
                    {
                        if (!_rebuildPosted)
                        {
                            _rebuildPosted = true;
                            Post(() => { _rebuildPosted = false; if (ReferenceEquals(ViewModel, model)) Rebuild(); });
                        }
                    }
                    else if (AppContext != null && !AppContext.IsCurrentContext)
                        Post(() => OnModelPropertyChanged(e.PropertyName));
                    else
                        OnModelPropertyChanged(e.PropertyName);
                };
                notify.PropertyChanged += changed;
                _unbind.Add(() => notify.PropertyChanged -= changed);
            }
        }
        /// <summary>
        /// A window the view made runs the model's OnShowing (UIWindowEvents naming none) when it
        /// opens, and closes when its close button is clicked, unless the model's
        /// OnClosing keeps it (see OnClosing) or gives a result: that result is carried out, and a
        /// question answered no closes it. When it has closed, OnClosed runs and the views are
        /// dropped. A model or controller with UIAutoRefresh runs its OnRefresh and re-reads the
        /// view every Interval ms (1000 when not set) in the section's app context, until the view
        /// is dropped.
        /// </summary>
        private void BindEvents(object model)
        {
            if (Parent == null && Content is IWindow window)
            {
                EventHandler clicked = async (s, e) =>
                {
                    var result = OnClosing();
                    if (result is false)
                        return;
                    // Its question is answered yes (its action runs), no (the window closes) or cancel.
                    if (result == null || await (result is UIQuestionResult question ? AskAsync(question, true) : ExecuteLinkAsync(result)) is false)
                        window.Close();
                };
                EventHandler closed = (s, e) =>
                {
                    Call<UIWindowEventsAttribute>(model, x => x.NamesNone ? "OnClosed" : x.OnClosed);
                    Manager.Dispose();
                };
                EventHandler opened = (s, e) => Call<UIWindowEventsAttribute>(model, x => x.NamesNone ? "OnShowing" : null);
                window.CloseButtonClicked += clicked;
                window.Closed += closed;
                window.Opened += opened;
                _unbind.Add(() => { window.CloseButtonClicked -= clicked; window.Closed -= closed; window.Opened -= opened; });
            }

            var view = View;
            foreach (var controller in View.Model.Logic.Controllers)
            {
                var instance = controller.Instance;
                var autoRefresh = instance.GetType().GetCustomAttribute<UIAutoRefreshAttribute>(true);
                if (autoRefresh == null)
                    continue;

                var period = autoRefresh.Interval > 0 ? autoRefresh.Interval : 1000;

                var timer = new System.Threading.Timer(_ => Post(() =>
                {
                    if (View != view)
                        return;
                    Call<UIAutoRefreshAttribute>(instance, x => x.OnRefresh);
                    OnModelPropertyChanged(null);
                }), null, period, period);
                _unbind.Add(timer.Dispose);
            }
        }
        /// <summary>
        /// Runs the model's OnClosing (UIWindowEvents) and gives its result; false when it keeps
        /// its window by throwing OperationCanceledException.
        /// </summary>
        internal object OnClosing()
        {
            try
            {
                return Call<UIWindowEventsAttribute>(ViewModel, x => x.NamesNone ? "OnClosing" : x.OnClosing);
            }
            catch (TargetInvocationException e) when (e.InnerException is OperationCanceledException)
            {
                return false;
            }
        }
        /// <summary>
        /// A menu section's buttons; those of a command tree's groups in menu groups nested as the
        /// groups are (UIElementCommand.Group), after the buttons beside them, by their section and
        /// order.
        /// </summary>
        private static IList<MenuSourceItem> GetMenuItems(IEnumerable<KeyValuePair<object, UIElementCommand>> bindings)
        {
            var items = new List<MenuSourceItem>();
            var groups = new Dictionary<UICommandGroup, MenuSourceGroup>();
            IList<MenuSourceItem> ItemsOf(UICommandGroup group)
            {
                if (group == null)
                    return items;
                if (!groups.TryGetValue(group, out var menuGroup))
                {
                    groups[group] = menuGroup = new MenuSourceGroup(group.Caption, new List<MenuSourceItem>());
                    ItemsOf(group.Parent).Add(menuGroup);
                }
                return menuGroup.Items;
            }
            foreach (var binding in bindings)
                ItemsOf(binding.Value.Group).Add((MenuSourceItem)binding.Key);

            var ordered = groups.OrderBy(x => x.Key.Section).ThenBy(x => x.Key.Order).Select(x => (MenuSourceItem)x.Value).ToList();
            void Sort(IList<MenuSourceItem> list)
            {
                var sorted = list.OrderBy(x => x is MenuSourceGroup ? ordered.IndexOf(x) + 1 : 0).ToList();
                list.Clear();
                foreach (var item in sorted)
                {
                    list.Add(item);
                    if (item is MenuSourceGroup group)
                        Sort(group.Items);
                }
            }
            Sort(items);
            return items;
        }
        /// <summary>
        /// Runs the method that the type's attribute of T names, without arguments; null when it
        /// names none.
        /// </summary>
        private static object Call<T>(object target, Func<T, string> method) where T : Attribute
        {
            var attribute = target.GetType().GetCustomAttribute<T>(true);
            var name = attribute == null ? null : method(attribute);
            return name == null ? null : target.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(target, null);
        }
        private static string GetStaticText(object model, UIProperty property) =>
            Convert.ToString(property.GetAttribute<UIStaticAttribute>().TextProperty is string name ? GetMemberValue(model, name) : property.GetValue(model));
        private static object GetMemberValue(object model, string name) => name == null ? null : model.GetType().GetProperty(name)?.GetValue(model, null);
        /// <summary>
        /// Gives the model's member (UIView's ViewInstanceProperty, UIControlInstance) the view or
        /// control made for it; a null name sets nothing.
        /// </summary>
        private static void SetMember(object model, string name, object value)
        {
            if (name != null)
                model.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(model, value, null);
        }

        /// <summary>
        /// The items as a list the member takes: a List of the member's own item type.
        /// </summary>
        private static System.Collections.IList ToMemberList(object model, string name, System.Collections.IList items)
        {
            if (items == null)
                return null;
            var type = name == null ? null : model.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.PropertyType;
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type == null ? typeof(object) : FenraNix.Utils.CollectionHelper.GetItemType(type) ?? typeof(object)));
            foreach (var item in items)
                list.Add(item);
            return list;
        }

        private void BindProperty(object control, UIProperty property)
        {
            var model = ViewModel;
            var instanceMember = property.GetAttribute<UIControlInstanceAttribute>()?.PropertyName;
            if (instanceMember != null)
            {
                SetMember(model, instanceMember, control);
                _unbind.Add(() => SetMember(model, instanceMember, null));
            }
            // The member's command that its UIControlCommandBinding names runs on its control's
            // event (a platform's control without the event raises none).
            foreach (var binding in property.Descriptor.Attributes.OfType<UIControlCommandBindingAttribute>())
            {
                var command = property.Commands.FirstOrDefault(x => x.Name == binding.MethodName);
                var controlEvent = control.GetType().GetEvent(binding.EventName);
                if (command == null || controlEvent == null)
                    continue;
                EventHandler run = (s, e) => _ = ExecuteCommandAsync(command);
                var handler = Delegate.CreateDelegate(controlEvent.EventHandlerType, run, typeof(EventHandler).GetMethod(nameof(EventHandler.Invoke)));
                controlEvent.AddEventHandler(control, handler);
                _unbind.Add(() => controlEvent.RemoveEventHandler(control, handler));
            }
            if ((control is Controls.Panels.ITabbedControl || control is Controls.Panels.IDockPagesControl) && (property.Kind == Design.Models.Controls.UIControlKind.MultiWorkspace || property.Kind == Design.Models.Controls.UIControlKind.Workspace || property.Kind == Design.Models.Controls.UIControlKind.List || property.Kind == Design.Models.Controls.UIControlKind.Tabs))
            {
                BindWorkspace(control, property);
                return;
            }
            if (property.Kind == Design.Models.Controls.UIControlKind.Buttons)
            {
                BindButtons(control, property);
                return;
            }
            if (control is IListBaseControl list)
            {
                SetListSource(list, property.GetValue(model));
                if (property.Control is UIListControlSettings settings)
                    BindListItems(list, settings, property.GetValue(model) as System.Collections.Specialized.INotifyCollectionChanged);
                if (property.Control is UIListControlSettings shown && Design.UIViewResolver.ShowsFocusedItemDetails(shown))
                    BindFocusedItemDetails(list, property.Name + Design.UIViewResolver.FocusedItemPartialSuffix);
                // The member's ContextMenu commands are the menu of its items (the platform list's
                // ItemMenu).
                var items = property.Commands.Where(x => x.IsVisible && x.Section == UICommandSection.ContextMenu)
                    .Select(x => (MenuSourceItem)new MenuSourceButton(x.Caption, (x.Command as IUIMenuItem)?.Icon, () => _ = ExecuteCommandAsync(x))).ToList();
                if (items.Count > 0)
                    control.GetType().GetProperty("ItemMenu")?.SetValue(control, new ContextMenuSource { Items = items }, null);
                return;
            }
            // A static shows the text of the member its UIStatic names (else its own value); a
            // click on it runs the command LinkCommandName names.
            if (control is ILabelControl label && property.GetAttribute<UIStaticAttribute>() is UIStaticAttribute staticAttribute)
            {
                label.Text = GetStaticText(model, property);
                if (control is IControlWithLink link && staticAttribute.LinkCommandName != null && View.Model.Logic.FindCommand(staticAttribute.LinkCommandName) is UIElementCommand linkCommand)
                {
                    link.IsLink = true;
                    EventHandler clicked = (s, e) => _ = ExecuteCommandAsync(linkCommand);
                    link.LinkClicked += clicked;
                    _unbind.Add(() => link.LinkClicked -= clicked);
                }
            }
            // A text (UIText) shows its member's value.
            if (control is ITextControl && control is IControlWithCaption text)
                text.Caption = Convert.ToString(property.GetValue(model));
            // A custom editor that is no edit control shows the member's value in its property
            // that UIEditor names (the value's own object, which it edits in place).
            if (!(control is IEditControl) && property.GetAttribute<UIEditorAttribute>()?.PropertyName is string editorProperty)
                control.GetType().GetProperty(editorProperty)?.SetValue(control, property.GetValue(model), null);
            if (!(control is IEditControl editor))
                return;

            editor.Value = ToEditorValue(property, property.GetValue(model));
            EventHandler changed = (s, e) =>
            {
                if (_updating || !IsWritable(property))
                    return;

                try
                {
                    property.SetValue(model, ToModelValue(property, editor.Value));
                }
                catch (Exception exception)
                {
                    // A setter that refuses the value says why, and the editor shows the model's
                    // value again.
                    _ = ShowExceptionAsync(exception is TargetInvocationException invocation ? invocation.InnerException : exception);
                    _updating = true;
                    try
                    {
                        editor.Value = ToEditorValue(property, property.GetValue(model));
                    }
                    finally
                    {
                        _updating = false;
                    }
                }
                // The view shows the members as the model now holds them (a setter may change
                // others and raise nothing), the editor typed in left as it is.
                OnModelPropertyChanged(null, editor);
            };
            editor.ValueChanged += changed;
            _unbind.Add(() => editor.ValueChanged -= changed);
        }

        /// <summary>
        /// A button bar (UIButtons) shows a button per item of its member, with the caption and
        /// icon of the item's members the attribute names, sized as it asks, the bar at the side its
        /// Alignment names; a click carries out the item's link (an action, a command result).
        /// </summary>
        private void BindButtons(object control, UIProperty property)
        {
            var attribute = property.GetAttribute<UIButtonsAttribute>();
            // UIAlignment and UILayoutAlignment name their sides alike.
            if (attribute.Alignment != UIAlignment.Start && GetVisual(control) is IControlLayoutController bar)
                bar.Alignment = new ControlLayoutAlignment { HorizontalAlignment = (UILayoutAlignment)attribute.Alignment };
            foreach (var item in (property.GetValue(ViewModel) as System.Collections.IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var button = Manager.Platform.ControlFactory.CreateButtonControl();
                if (button == null)
                    return;
                button.Caption = Convert.ToString(GetMemberValue(item, attribute.CaptionMember));
                button.Icon = GetMemberValue(item, attribute.IconMember);
                if (GetVisual(button) is IControlLayoutController layout)
                {
                    if (attribute.ButtonWidth > 0)
                        layout.Width = attribute.ButtonWidth;
                    if (attribute.ButtonHeight > 0)
                        layout.Height = attribute.ButtonHeight;
                }
                EventHandler click = async (s, e) =>
                {
                    try
                    {
                        await ExecuteLinkAsync(GetMemberValue(item, attribute.LinkMember), s);
                    }
                    catch (Exception exception)
                    {
                        await ShowExceptionAsync(exception);
                    }
                    Refresh();
                };
                button.Click += click;
                _unbind.Add(() => button.Click -= click);
                Manager.ControlManager.InsertChild(control, button, null);
            }
        }

        /// <summary>
        /// The details of a hierarchical grid, a resizable list, a list view or a tile list show the view of its item focused.
        /// </summary>
        private void BindFocusedItemDetails(IListBaseControl list, string partial)
        {
            var index = View.Partials.FindIndex(x => x.Key == partial);
            if (index < 0)
                return;
            EventHandler focused = (s, e) =>
            {
                if (index < Sections.Count)
                    Sections[index].SetSource(list.FocusedItem);
            };
            list.FocusedItemChanged += focused;
            _unbind.Add(() => list.FocusedItemChanged -= focused);
            // The item the list focuses as it is shown (its first) shows its details too.
            Post(() => focused(list, EventArgs.Empty));
            BindFocusedItemChanges(list);
        }

        /// <summary>
        /// A change the list's focused item raises (a value its details wrote) has the list read its
        /// rows again, so the item's row shows its current values; the list keeps its focus.
        /// </summary>
        private void BindFocusedItemChanges(IListBaseControl list)
        {
            var view = View;
            INotifyPropertyChanged item = null;
            PropertyChangedEventHandler changed = (s, e) => Post(() =>
            {
                if (View == view)
                    list.RefreshItems();
            });
            EventHandler focused = (s, e) =>
            {
                if (item != null)
                    item.PropertyChanged -= changed;
                item = list.FocusedItem as INotifyPropertyChanged;
                if (item != null)
                    item.PropertyChanged += changed;
            };
            focused(list, EventArgs.Empty);
            list.FocusedItemChanged += focused;
            _unbind.Add(() =>
            {
                list.FocusedItemChanged -= focused;
                if (item != null)
                    item.PropertyChanged -= changed;
            });
        }

        /// <summary>
        /// The list's focused and selected items go to the members its UIList names, and an item
        /// the model focuses is focused in the list; a row entered (Enter, double click) is focused
        /// and runs the list's enter command (a tree list's window item opens), and the list shows
        /// its collection's changes.
        /// </summary>
        private void BindListItems(IListBaseControl list, UIListControlSettings settings, System.Collections.Specialized.INotifyCollectionChanged collection)
        {
            var model = ViewModel;
            var fromList = false;
            object shown = null;
            EventHandler focused = (s, e) =>
            {
                shown = list.FocusedItem;
                fromList = true;
                SetMember(model, settings.FocusedItemMember, list.FocusedItem);
                fromList = false;
                // The details (the view of the focused item's member) show the item focused.
                if (settings.FocusedItemMember == null)
                    Refresh();
                else
                    OnModelPropertyChanged(settings.FocusedItemMember);
            };
            EventHandler selected = (s, e) =>
            {
                SetMember(model, settings.SelectedItemsMember, ToMemberList(model, settings.SelectedItemsMember, ((IGridControl)list).SelectedItems));
                Refresh();
                // The window's commands (a nested view's list's too) may read the selection.
                if (Root != this)
                    Root.Refresh();
            };
            EventHandler<UIItemEventArgs> entered = (s, e) =>
            {
                SetMember(model, settings.FocusedItemMember, e.Item);
                if (settings.EnterCommand != null)
                    _ = ExecuteCommandAsync(settings.EnterCommand);
                // A tree list's item that is a window's view model opens as its window.
                else if (settings.ViewType == UIListViewType.Tree && e.Item?.GetType().GetCustomAttribute<UIWindowAttribute>(true) != null)
                    _ = ExecuteLinkAsync(UICommand.ShowWindow(e.Item));
            };
            System.Collections.Specialized.NotifyCollectionChangedEventHandler changed = (s, e) => Post(() =>
            {
                list.RefreshItems();
                // The item focused stays focused where its collection, refilled, now holds it (the
                // list keeps the row, whose item may be another: the unit designer's Apply sorts).
                if (shown != null && !Equals(list.FocusedItem, shown) && (collection as System.Collections.IList)?.Contains(shown) == true)
                    list.FocusedItem = shown;
            });
            // Posted, after the list has shown the item the model added with it; the item the
            // list itself gave the model is left alone.
            PropertyChangedEventHandler modelFocused = (s, e) =>
            {
                if (e.PropertyName == settings.FocusedItemMember && !fromList)
                    Post(() =>
                    {
                        var item = GetMemberValue(model, settings.FocusedItemMember);
                        if (!Equals(list.FocusedItem, item))
                            list.FocusedItem = item;
                    });
            };
            if (settings.FocusedItemMember != null && model is INotifyPropertyChanged notify)
                notify.PropertyChanged += modelFocused;
            list.FocusedItemChanged += focused;
            list.ItemClick += entered;
            if (collection != null)
                collection.CollectionChanged += changed;
            if (list is IGridControl grid)
                grid.SelectedItemsChanged += selected;
            _unbind.Add(() =>
            {
                list.FocusedItemChanged -= focused;
                list.ItemClick -= entered;
                if (model is INotifyPropertyChanged n)
                    n.PropertyChanged -= modelFocused;
                if (collection != null)
                    collection.CollectionChanged -= changed;
                if (list is IGridControl g)
                    g.SelectedItemsChanged -= selected;
            });
        }

        /// <summary>
        /// The items of a workspace member show as pages in the list's order, captioned by their
        /// Caption: a workspace as its own view, a window as its Content (a control as it is, else
        /// the view of it), in the platform's control with a menu where it has one, whose menu the
        /// window's own view is (its commands). The pages follow the list's changes, and the item
        /// the attribute's active member holds has the active page. Dock pages (a workspace's
        /// windows) are made with the item's id, and a page's close button closes its item (Close).
        /// A page list's items show as their own views captioned by their text; its pages follow
        /// the member when the model raises its change, and its focused item the active page. A
        /// UITabs member's items show so too.
        /// </summary>
        private void BindWorkspace(object control, UIProperty property)
        {
            var model = ViewModel;
            var isWindows = property.Kind == Design.Models.Controls.UIControlKind.Workspace;
            var isList = property.Kind == Design.Models.Controls.UIControlKind.List || property.Kind == Design.Models.Controls.UIControlKind.Tabs;
            var activeMember = isList ? (property.Control as UIListControlSettings)?.FocusedItemMember : isWindows ? property.GetAttribute<UIWorkspaceAttribute>().ActiveProperty : property.GetAttribute<UIMultiWorkspaceAttribute>().ActiveProperty;
            var syncing = false;
            var pages = new Dictionary<object, (object page, DynamicViewSection section)>();
            var tabs = control as Controls.Panels.ITabbedControl;
            var dock = control as Controls.Panels.IDockPagesControl;

            void SelectActive()
            {
                var active = GetMemberValue(model, activeMember);
                if (active != null && pages.TryGetValue(active, out var entry))
                {
                    if (tabs != null)
                        tabs.ActivePage = (Controls.Panels.ITabbedPage)entry.page;
                    else
                        dock.ActivePage = (Controls.Panels.IDockElement)entry.page;
                }
                else if (isList)
                    Follow();
            }
            void Follow()
            {
                SetMember(model, activeMember, pages.FirstOrDefault(x => x.Value.page == tabs.ActivePage).Key);
                if (!IsDataPreparing)
                    Refresh();
            }
            object CreatePage(object item, string caption)
            {
                if (tabs != null)
                {
                    var tab = tabs.CreatePage();
                    tab.Caption = caption;
                    tabs.Pages.Add(tab);
                    return tab;
                }
                var page = dock.CreatePage(GetMemberValue(item, property.GetAttribute<UIWorkspaceAttribute>().IdProperty)?.ToString());
                page.Caption = caption;
                if (!dock.Pages.Contains(page))
                    dock.Pages.Add(page);
                EventHandler clicked = (s, e) => item.GetType().GetMethod("Close", Type.EmptyTypes)?.Invoke(item, null);
                page.CloseButtonClicked += clicked;
                _unbind.Add(() => page.CloseButtonClicked -= clicked);
                // A window renamed shows its new caption on its page.
                if (item is INotifyPropertyChanged notify)
                {
                    PropertyChangedEventHandler renamed = (s, e) => { if (e.PropertyName == "Caption") page.Caption = GetMemberValue(item, "Caption") as string; };
                    notify.PropertyChanged += renamed;
                    _unbind.Add(() => notify.PropertyChanged -= renamed);
                }
                return page;
            }
            void SetContent(object page, object content)
            {
                if (page is Controls.Panels.IDockElement element)
                    element.Content = content;
                else
                    ((IContentControl)page).Content = content;
            }
            var view = View;
            void Sync()
            {
                // A change posted before the view was dropped finds it gone.
                if (View != view)
                    return;
                syncing = true;
                var index = isList && tabs.ActivePage != null ? tabs.Pages.IndexOf(tabs.ActivePage) : -1;
                var items = (property.GetValue(model) as System.Collections.IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                foreach (var item in pages.Keys.Except(items).ToList())
                {
                    var entry = pages[item];
                    pages.Remove(item);
                    if (entry.section != null)
                    {
                        entry.section.Clear();
                        Sections.Remove(entry.section);
                    }
                    if (tabs != null)
                        tabs.Pages.Remove((Controls.Panels.ITabbedPage)entry.page);
                    else
                        ((Controls.Panels.IDockElement)entry.page).Close();
                }
                foreach (var item in items.Where(x => !pages.ContainsKey(x)))
                {
                    var title = isList ? item.ToString() : GetMemberValue(item, "Caption") as string;
                    var page = CreatePage(item, title);
                    var content = isWindows ? GetMemberValue(item, "Content") : item;
                    var withMenu = isWindows ? Manager.Platform.ControlFactory.CreateContentControlWithMenu() : null;
                    var host = withMenu ?? page;
                    DynamicViewSection section = null;
                    if (withMenu != null)
                    {
                        if (withMenu is IControlWithCaption caption)
                            caption.Caption = title;
                        SetContent(page, withMenu);
                        Manager.ControlManager.SetFill(withMenu);
                        section = Manager.CreateSection(this, withMenu);
                        section.MenuHolder = withMenu as IControlWithMenu;
                        Sections.Add(section);
                        section.SetSource(item);
                    }
                    if (content is IControl || content is IComponent)
                        SetContent(host, content);
                    else if (content != null)
                    {
                        var owner = section ?? this;
                        var contentSection = Manager.CreateSection(owner, host);
                        contentSection.CaptionFromItem = isList;
                        owner.Sections.Add(contentSection);
                        contentSection.SetSource(content);
                        section = section ?? contentSection;
                    }
                    pages.Add(item, (page, section));
                }
                syncing = false;
                // A page list whose focused item is gone keeps its active page's place.
                var active = GetMemberValue(model, activeMember);
                if (index >= 0 && tabs.Pages.Count > 0 && (active == null || !pages.ContainsKey(active)))
                    tabs.ActivePage = tabs.Pages[Math.Min(index, tabs.Pages.Count - 1)];
                SelectActive();
            }

            Manager.ControlManager.SetFill(control);
            Sync();
            if (property.GetValue(model) is System.Collections.Specialized.INotifyCollectionChanged collection)
            {
                System.Collections.Specialized.NotifyCollectionChangedEventHandler changed = (s, e) => Post(Sync);
                collection.CollectionChanged += changed;
                _unbind.Add(() => collection.CollectionChanged -= changed);
            }
            if (model is INotifyPropertyChanged notify)
            {
                PropertyChangedEventHandler activeChanged = (s, e) =>
                {
                    if (e.PropertyName == activeMember)
                        Post(SelectActive);
                    else if (isList && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property.Name))
                        Post(Sync);
                };
                notify.PropertyChanged += activeChanged;
                _unbind.Add(() => notify.PropertyChanged -= activeChanged);
            }
            if (isList)
            {
                EventHandler followed = (s, e) => { if (!syncing) Follow(); };
                tabs.ActivePageChanged += followed;
                _unbind.Add(() => tabs.ActivePageChanged -= followed);
            }
        }

        /// <summary>
        /// Grids read their rows through an adapter the platform's data source manager makes; a
        /// source the grid already shows is not wrapped again, and is read again when refresh is
        /// set (its items may have changed in place). The item focused stays focused where the
        /// collection still holds it.
        /// </summary>
        private void SetListSource(IListBaseControl list, object value, bool refresh = false)
        {
            var focused = list.FocusedItem;
            var shown = ReferenceEquals((list.DataSource as DataSourceAdapter)?.DataSource ?? list.DataSource, value);
            if (!(list is IGridControl))
                list.DataSource = value;
            else if (!shown)
                Manager.Platform.DataSourceManager.SetDataSourceAdapter(this, list, value, null);
            if (shown && refresh)
                list.RefreshItems();
            if (focused != null && !Equals(list.FocusedItem, focused) && value is System.Collections.IList items && items.Contains(focused))
                list.FocusedItem = focused;
        }

        /// <summary>
        /// The view shows the member (all members when no name is given) as the model holds it;
        /// the control edited, if given, is left as it is.
        /// </summary>
        private void OnModelPropertyChanged(string propertyName, object edited = null)
        {
            if (View == null)
                return;

            var model = ViewModel;
            _updating = true;
            try
            {
                foreach (var binding in View.PropertyBindings.Where(x => (string.IsNullOrEmpty(propertyName) || x.Value.Name == propertyName) && x.Key != edited))
                {
                    if (binding.Key is IListBaseControl list)
                        SetListSource(list, binding.Value.GetValue(model));
                    else if (binding.Key is IEditControl editor && !Equals(editor.Value, ToEditorValue(binding.Value, binding.Value.GetValue(model))))
                        editor.Value = ToEditorValue(binding.Value, binding.Value.GetValue(model));
                    else if (binding.Key is ILabelControl label && binding.Value.GetAttribute<UIStaticAttribute>() != null)
                        label.Text = GetStaticText(model, binding.Value);
                    else if (binding.Key is ITextControl && binding.Key is IControlWithCaption text)
                        text.Caption = Convert.ToString(binding.Value.GetValue(model));
                }
            }
            finally
            {
                _updating = false;
            }

            // A partial shows the view of its member in the section made in its placeholder; the
            // details of a list's focused item (no member holds them) follow the list.
            foreach (var partial in View.Partials.Where(x => (string.IsNullOrEmpty(propertyName) || x.Key == propertyName) && !x.Key.EndsWith(Design.UIViewResolver.FocusedItemPartialSuffix)))
                Sections.FirstOrDefault(x => x.Container == partial.Value)?.SetSource(GetMemberValue(model, partial.Key));
            if (Parent == null && View.Model.CaptionFromModel && Window is IWindow window && window.Caption != model.ToString())
                window.Caption = model.ToString();
            // The change of the state container its UIState names brings its layouts, as when built.
            if (!string.IsNullOrEmpty(propertyName) && propertyName == model.GetType().GetCustomAttribute<UIStateAttribute>(true)?.Name)
                View.RestoreLayoutState();
            Refresh();
        }

        /// <summary>
        /// Numeric editors hold decimals whatever the member's number type.
        /// </summary>
        private static object ToEditorValue(UIProperty property, object value)
        {
            return property.Kind == Design.Models.Controls.UIControlKind.Numeric && value != null ? Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture) : value;
        }
        private static object ToModelValue(UIProperty property, object value)
        {
            if (property.Kind != Design.Models.Controls.UIControlKind.Numeric || value == null)
                return value;
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(property.Type) ?? property.Type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private bool IsWritable(UIProperty property) => !ReadOnly && !(Parent?.ReadOnly ?? false) && property.IsWritable(ViewModel);

        #endregion
        #region Refresh

        public void RequestRefresh() => Refresh();
        public void RefreshRequestedFromBackground() => Post(Refresh);
        private void Post(Action action)
        {
            if (AppContext != null)
                AppContext.Post(action);
            else
                action();
        }

        /// <summary>
        /// Command states, UIAccess visibility and editability, and data-state colours.
        /// </summary>
        public void Refresh()
        {
            if (View == null)
                return;

            if (CaptionFromItem && Container is IControlWithCaption page)
                page.Caption = ViewModel.ToString();
            var menuChanged = false;
            foreach (var binding in View.CommandBindings)
            {
                (binding.Value.Command as IUIMenuItemWithRefresh)?.Refresh();
                var status = binding.Value.Command?.Status ?? UICommandStatus.Unavailable;
                var visual = GetVisual(binding.Key);
                if (visual != null)
                {
                    visual.IsEnabled = status.IsAvailable;
                    visual.IsVisible = status.IsVisible;
                }
                var caption = (binding.Value.Command as UIMethodCommand)?.Caption;
                if (binding.Key is MenuSourceButton item && (item.IsEnabled != status.IsAvailable || item.IsVisible != status.IsVisible || caption != null && item.Caption != caption))
                {
                    item.IsEnabled = status.IsAvailable;
                    item.IsVisible = status.IsVisible;
                    item.Caption = caption ?? item.Caption;
                    menuChanged = true;
                }
            }
            // The window's menu is set again when it is new or a button's state or caption changed.
            if (_menu != null && Menu is IControlWithMenu withMenu && (menuChanged || withMenu.MenuController.MergedMenu != _menu))
                withMenu.MenuController.MergedMenu = _menu;

            foreach (var binding in View.PropertyBindings)
                if (binding.Key is IControlWithReadOnly readOnly)
                    readOnly.ReadOnly = !IsWritable(binding.Value);

            RefreshDictionaries();
            RefreshVariantVisible();
            RefreshDataState();
        }

        /// <summary>
        /// A drop-down shows the items its UIDictionary's model member holds now: a dictionary the
        /// model replaced is read again, the editor keeping its value.
        /// </summary>
        private void RefreshDictionaries()
        {
            var model = ViewModel;
            foreach (var binding in View.PropertyBindings)
            {
                var dictionary = binding.Value.GetAttribute<UIDictionaryAttribute>();
                if (!(binding.Key is IComboBoxEditControl editor) || dictionary?.DataSourceProperty == null || dictionary.GetDataSource() != null)
                    continue;
                var items = GetMemberValue(model, dictionary.DataSourceProperty);
                if (ReferenceEquals(items, editor.DataSource))
                    continue;
                _updating = true;
                try
                {
                    editor.DataSource = items;
                    editor.Value = ToEditorValue(binding.Value, binding.Value.GetValue(model));
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        protected virtual void RefreshVariantVisible()
        {
            RefreshVariantVisibleCore(null);
        }
        /// <summary>
        /// Shows and hides the controls of members with UIAccess; beforeChange runs for each
        /// control before it changes.
        /// </summary>
        protected void RefreshVariantVisibleCore(Action<object> beforeChange)
        {
            foreach (var binding in View.PropertyBindings.Where(x => x.Value.Access != null || x.Value.HasCanRead(ViewModel)))
            {
                // The member's control goes with its label (the control the view named after it).
                var control = GetParentControl(binding.Key) is object parent && Manager.ControlManager.GetId(parent) == binding.Value.Name && GetVisual(parent) != null ? parent : binding.Key;
                var visual = GetVisual(control);
                var visible = binding.Value.IsVisible(ViewModel);
                if (visual == null || visual.IsVisible == visible)
                    continue;

                beforeChange?.Invoke(control);
                visual.IsVisible = visible;
            }
        }

        /// <summary>
        /// Each member's control shows its state: coloured for it, its message the control's
        /// tooltip.
        /// </summary>
        private void RefreshDataState()
        {
            var builder = Validate();
            if (builder == null)
                return;
            foreach (var binding in View.PropertyBindings)
            {
                builder.Entries.TryGetValue(binding.Value.Name, out var entry);
                SetStyleForDataState(binding.Key, entry?.Type ?? DataStateType.None);
                if (entry?.Message != null || _toolTips != null)
                    (_toolTips ?? (_toolTips = Manager.Platform.ControlFactory.CreateToolTipManager()))?.SetToolTip(binding.Key, entry?.Message);
            }
        }
        /// <summary>
        /// The states the model's validation gives its members; null from within its validation (a
        /// model whose validation changes its members, and so refreshes the view, is not validated
        /// again).
        /// </summary>
        private DataStateBuilder Validate()
        {
            if (_validating)
                return null;
            var builder = new DataStateBuilder();
            _validating = true;
            try
            {
                (ViewModel as TreeRelationObjectBase)?.Validate(builder);
            }
            finally
            {
                _validating = false;
            }
            return builder;
        }
        /// <summary>
        /// Colours the control for the state of its member; false when the platform does not.
        /// </summary>
        protected virtual bool SetStyleForDataState(object control, DataStateType stateType) => false;

        protected object GetParentControl(object control) => Manager.ControlManager.GetParent(control);
        private IControlVisualController GetVisual(object control) => Manager.Platform.ViewResolver.GetControlVisualInternal(control);

        #endregion
        #region Commands

        protected internal virtual void OnBeforeCommandExecute()
        {
        }

        /// <summary>
        /// Runs the command when its status allows, then carries out its result in the window;
        /// caller is the control clicked, at which a menu result shows.
        /// </summary>
        public async Task ExecuteCommandAsync(UIElementCommand command, object caller = null)
        {
            OnBeforeCommandExecute();
            (command.Command as IUIMenuItemWithRefresh)?.Refresh();
            if (command.Command == null || !command.Command.Status.IsAvailable)
                return;
            // A success command (a window's OK) does not run while the model's state holds an
            // error: the window stays open, the error shown at its member's control.
            if ((command.Behavior & UICommandBehavior.Success) != 0 && Validate()?.StateType >= DataStateType.Error)
            {
                Refresh();
                return;
            }
            // A status with a prompt asks it first: the command runs once it is answered yes.
            if (command.Command.Status.Prompt != null && UIAppContext.Current != null && await UIAppContext.Current.ShowConfirmationAsync(command.Command.Status.Prompt) != true)
                return;

            try
            {
                IUICommandResult result = null;
                if (command.Command is IUIAsyncCommandWithResult withResult)
                    result = await withResult.ExecuteAsync(null);
                else if (command.Command is IUIAsyncCommand asyncCommand)
                    await asyncCommand.ExecuteAsync();
                else
                    command.Command.Execute();

                if (result != null)
                    await ExecuteLinkAsync(result, caller);
                // A form's commands confirm it: one that ends, not cancelled, closes it with OK.
                else if (View?.Model.WindowType == UIWindowType.Form)
                    await ExecuteLinkAsync(UICommand.RequestOk());
                // So do the commands of a modal window whose view model is its own controller
                // (no dialog of lists, whose commands work within it); its Cancel closes it refused.
                else if (IsAnsweredByCommand(command))
                    await ExecuteLinkAsync(command.Name == "Cancel" ? UICommand.Close() : UICommand.RequestOk());
                // A success command (a window's OK) applies the window's changes with its
                // controller's Apply, then closes it with OK.
                else if ((command.Behavior & UICommandBehavior.Success) != 0)
                {
                    View?.Model.Logic.MenuElements.FirstOrDefault(x => x.Controller == command.Controller && x.Name == Design.Models.UIModelResolver.ApplyMethodName)?.Command?.Execute();
                    await ExecuteLinkAsync(UICommand.RequestOk());
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                await ShowExceptionAsync(e);
            }
            // The view shows the members as the command left them.
            RefreshListItems();
            OnModelPropertyChanged(null);
        }

        /// <summary>
        /// A command may have replaced the lists' collections, or changed them or their items in
        /// place, raising nothing: the view's lists show their members' collections and read their
        /// rows again, each keeping its focused item where its collection still holds it.
        /// </summary>
        private void RefreshListItems()
        {
            foreach (var binding in View?.PropertyBindings.Where(x => x.Key is IListBaseControl).ToList() ?? new List<KeyValuePair<object, UIProperty>>())
                SetListSource((IListBaseControl)binding.Key, binding.Value.GetValue(ViewModel), true);
        }

        private bool IsAnsweredByCommand(UIElementCommand command)
        {
            var model = View?.Model;
            return model != null && model.WindowType != UIWindowType.Dialog && command.Controller?.Instance == model.Logic.Instance
                && model.Logic.Type.GetCustomAttribute<UIControllerAttribute>(true) is { ControllerType: null }
                && AppContext?.FindWindowByContext(Window) is WindowContainer { Options.ModelessMode: false };
        }

        /// <summary>
        /// Runs the command whose key is pressed; the key is a UIKey or a platform key with the
        /// same value.
        /// </summary>
        public bool BeginExecuteShortcut(object key)
        {
            var uiKey = (UIKey)Convert.ToInt32(key);
            var command = View?.Model.Logic.MenuElements.FirstOrDefault(x => x.Key != UIKey.None && x.Key == uiKey && x.ContextMemberName == null);
            if (command == null)
                return false;

            _ = ExecuteCommandAsync(command);
            return true;
        }

        public async Task<object> ExecuteLinkAsync(object link, object caller = null)
        {
            var result = link as IUICommandResult ?? (link is string url ? UICommand.Link(url) : null);
            var context = UIAppContext.Current;
            if (result == null || context == null)
                return null;

            // A menu shows at the control whose command gave it.
            if (result is UIMenu menu && caller != null)
            {
                // An item's result is the menu's: its Close closes the menu (shut by the click),
                // not the window.
                await context.ShowContextMenuAsync(caller, menu.Items.Select(x => (MenuSourceItem)x.ToMenuSource(action => context.ExecuteAsync(menu, action))).ToList());
                return null;
            }
            if (result is UIQuestionResult question)
                return await AskAsync(question, false);
            await context.ExecuteAsync((object)Window ?? ViewModel, result);
            return null;
        }
        private async Task<object> AskAsync(UIQuestionResult question, bool isYesNoCancel)
        {
            var context = UIAppContext.Current;
            if (context == null)
                return null;
            var answer = await context.ShowConfirmationAsync(question.Question, isYesNoCancel);
            if (answer == true && question.OnYes != null)
                await context.ExecuteAsync((object)Window ?? ViewModel, question.OnYes);
            return answer;
        }
        public void RegisterToolTip(object control)
        {
        }
        public Task ShowExceptionAsync(Exception exception)
        {
            var context = UIAppContext.Current;
            if (context == null)
                return Task.FromException(exception);
            return context.ShowExceptionAsync((object)Window ?? ViewModel, exception);
        }

        #endregion
    }
}
