using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.ViewModels;

namespace FenraNix.UI.Design.Views
{
    /// <summary>
    /// A built view: its root control (a window or a content control), the controls made for it
    /// and what binds them to the view model and its commands.
    /// </summary>
    public partial class UIView
    {
        public UIWindowModel Model { get; }
        public object Content { get; internal set; }
        public UIWindowOptions InitialWindowOptions { get; internal set; }
        public List<UIViewControl> Controls { get; } = new List<UIViewControl>();
        /// <summary>
        /// Controls whose layout the platform suspended while they were built; resumed when the
        /// view is shown.
        /// </summary>
        public List<object> SuspendControls { get; } = new List<object>();
        public List<KeyValuePair<object, UIProperty>> PropertyBindings { get; } = new List<KeyValuePair<object, UIProperty>>();
        public List<KeyValuePair<object, UIElementCommand>> CommandBindings { get; } = new List<KeyValuePair<object, UIElementCommand>>();
        /// <summary>
        /// Placeholders that show the view of a member's value (filters, details).
        /// </summary>
        public List<KeyValuePair<string, object>> Partials { get; } = new List<KeyValuePair<string, object>>();

        public UIView(UIWindowModel model)
        {
            Model = model;
        }

        public UIViewControl FindControl(object control) => Controls.FirstOrDefault(x => ReferenceEquals(x.Control, control));
    }

    /// <summary>
    /// A control of a view with its named actions (run by action bindings) and layout state.
    /// </summary>
    public class UIViewControl
    {
        public object Control { get; }
        public Dictionary<string, Action<object>> Actions { get; } = new Dictionary<string, Action<object>>();
        public string LayoutStateName { get; set; }

        public UIViewControl(object control)
        {
            Control = control;
        }

        public void AddAction(string name, Action<object> action) => Actions[name] = action;
        public bool InvokeAction(string name)
        {
            if (!Actions.TryGetValue(name, out var action))
                return false;

            action(Control);
            return true;
        }
    }

    public static class SpecialActionsNames
    {
        public const string GotFocus = "GotFocus";
        public const string LostFocus = "LostFocus";
    }

    /// <summary>
    /// Makes the control of a member for a template.
    /// </summary>
    public interface IUITemplateResolver
    {
        UIViewControl CreateControl(UIViewBuilder context, IPropertyDescriptor baseProperty);
    }

    public class UIViewModelResolverSettings
    {
        /// <summary>
        /// True when the view is the content of a window of its own (made by the view).
        /// </summary>
        public bool IsWindow { get; set; }
        public UIWindowOptions WindowOptions { get; set; }
        /// <summary>
        /// The control with a menu the view is for when it is no window (a workspace's window):
        /// the view is its menu, the commands.
        /// </summary>
        public FenraNix.UI.Controls.Menus.IControlWithMenu MenuHolder { get; set; }
    }

    /// <summary>
    /// Builds one view on a platform: registers the controls the view resolver makes and what
    /// binds them.
    /// </summary>
    public partial class UIViewBuilder
    {
        public UIView View { get; }
        public UIPlatform Platform { get; }
        public UIViewModelResolverSettings Settings { get; }

        public UIViewBuilder(UIView view, UIPlatform platform, UIViewModelResolverSettings settings)
        {
            View = view;
            Platform = platform;
            Settings = settings ?? new UIViewModelResolverSettings();
            View.InitialWindowOptions = Settings.WindowOptions;
        }

        public virtual void RegisterControl(object control)
        {
            if (View.FindControl(control) == null)
                View.Controls.Add(new UIViewControl(control));
        }
        public UIViewControl RegisterRootControl(object control)
        {
            RegisterControl(control);
            View.Content = control;
            return View.FindControl(control);
        }

        /// <summary>
        /// Runs the control's action of that name when the instance raises the event.
        /// </summary>
        public void AddActionBinding(object instance, string eventName, string actionName)
        {
            var eventInfo = instance?.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo == null)
                return;

            var control = View.Controls.LastOrDefault();
            Action<object, EventArgs> run = (s, e) => control?.InvokeAction(actionName);
            eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, run.Target, run.Method));
        }
        public void AddPartial(string property, object placeholder) => View.Partials.Add(new KeyValuePair<string, object>(property, placeholder));
        public void AddPropertyBinding(object control, UIProperty property)
        {
            View.PropertyBindings.Add(new KeyValuePair<object, UIProperty>(control, property));
            // The control of a member with UILayoutState keeps its layout under the attribute's key.
            if (property.GetAttribute<UILayoutStateAttribute>() is UILayoutStateAttribute layoutState && View.FindControl(control) is UIViewControl viewControl)
                viewControl.LayoutStateName = layoutState.LayoutStateKey;
        }
        public void AddCommandBinding(object control, UIElementCommand command) => View.CommandBindings.Add(new KeyValuePair<object, UIElementCommand>(control, command));

        public virtual void Finish()
        {
        }
    }
}
