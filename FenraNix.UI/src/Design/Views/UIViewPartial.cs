using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design.Models;

namespace FenraNix.UI.Design.Views
{
    public partial class UIView
    {
        /// <summary>
        /// The view model with its controllers and commands.
        /// </summary>
        public UIModel Logic => Model?.Logic;
    }

    public partial class UIViewBuilder
    {
        /// <summary>
        /// The view model the view is built for, for template resolvers that bind to its members.
        /// </summary>
        public UIViewContextDescriptor ContextDescriptor => new UIViewContextDescriptor(View.Logic);

        /// <summary>
        /// A placeholder that shows the view of the member's value; the partial carries members of
        /// the view model into properties of other objects.
        /// </summary>
        public UIViewPartial AddPartial(IPropertyDescriptor property, object placeholder)
        {
            var partial = new UIViewPartial(placeholder, property, View.Logic?.Instance);
            var index = View.Controls.FindIndex(x => ReferenceEquals(x.Control, placeholder));
            if (index >= 0)
                View.Controls[index] = partial;
            else
                View.Controls.Add(partial);
            return partial;
        }
        /// <summary>
        /// Runs the command when the instance raises the event.
        /// </summary>
        public void AddActionBinding(object instance, string eventName, IUICommand command)
        {
            var eventInfo = instance?.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo == null)
                return;

            Action<object, EventArgs> run = (s, e) =>
            {
                if (command is IUIAsyncCommand asyncCommand)
                    _ = asyncCommand.ExecuteAsync();
                else
                    command.Execute();
            };
            eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, run.Target, run.Method));
        }
    }

    /// <summary>
    /// The view model a view is built for.
    /// </summary>
    public class UIViewContextDescriptor
    {
        public UIModel Model { get; }

        public UIViewContextDescriptor(UIModel model)
        {
            Model = model;
        }
    }

    /// <summary>
    /// The control of a member's partial view: the member (whose value it shows) and the view
    /// model the member belongs to.
    /// </summary>
    public class UIViewPartial : UIViewControl
    {
        public IPropertyDescriptor Property { get; }
        public object Model { get; }
        /// <summary>
        /// The value the partial shows.
        /// </summary>
        public object Source => Model == null ? null : Property.Getter(Model);

        public UIViewPartial(object control, IPropertyDescriptor property, object model)
            : base(control)
        {
            Property = property;
            Model = model;
        }

        /// <summary>
        /// Keeps the target's property equal to the view model's member; two-way also writes the
        /// target's changes back to the member.
        /// </summary>
        public void AddBindingWithDifferentTarget(object target, string targetProperty, IPropertyDescriptor source, bool twoWay)
        {
            var property = target.GetType().GetProperty(targetProperty, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || Model == null)
                return;

            void Update()
            {
                var value = source.Getter(Model);
                if (!Equals(property.GetValue(target, null), value))
                    property.SetValue(target, value, null);
            }
            Update();

            if (Model is INotifyPropertyChanged model)
                model.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == source.Name)
                        Update();
                };
            if (twoWay && source.Setter != null && target is INotifyPropertyChanged notify)
                notify.PropertyChanged += (s, e) =>
                {
                    var value = property.GetValue(target, null);
                    if (e.PropertyName == targetProperty && !Equals(source.Getter(Model), value))
                        source.Setter(Model, value);
                };
        }
    }
}
