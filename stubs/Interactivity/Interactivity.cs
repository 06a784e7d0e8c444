// Stand-in for the Blend SDK interactivity assemblies (System.Windows.Interactivity and the
// Microsoft.Expression.Interactivity.Core command), which are not served here. It holds what
// VPhone uses, written from its callers: the Behavior<T> base of its seven behaviours
// (AssociatedObject, OnAttached, OnDetaching, dependency properties of their own), the
// Interaction.Behaviors attached collection through which a behaviour is attached to an element,
// and ActionCommand, an ICommand over an Action.
// Behaviours work as WPF attached behaviours: adding one to Interaction.GetBehaviors(element)
// attaches it to that element (OnAttached runs with AssociatedObject set); removing it, or
// replacing the collection, detaches it (OnDetaching runs while AssociatedObject is still set).
// Behaviours and their collection are Freezables, so bindings on a behaviour's properties resolve
// against the element they are attached to.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    /// <summary>Behaviour attached to one element at a time.</summary>
    public abstract class Behavior : Freezable
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        /// <summary>The element this behaviour is attached to, or null.</summary>
        protected DependencyObject AssociatedObject => _associatedObject;

        /// <summary>Attaches to an element of the behaviour's element type; one element at a time.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, _associatedObject))
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can be attached only to a {_associatedType.Name}, not to a {dependencyObject.GetType().Name}.");

            _associatedObject = dependencyObject;
            if (dependencyObject != null)
                OnAttached();
        }

        /// <summary>Detaches from the element it is attached to, if any.</summary>
        public void Detach()
        {
            if (_associatedObject == null)
                return;
            OnDetaching();
            _associatedObject = null;
        }

        /// <summary>Runs after the behaviour is attached; AssociatedObject is set.</summary>
        protected virtual void OnAttached() { }

        /// <summary>Runs before the behaviour is detached; AssociatedObject is still set.</summary>
        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        /// <summary>A behaviour holds an element and event handlers, so it is never frozen.</summary>
        protected override bool FreezeCore(bool isChecking) => false;
    }

    /// <summary>Behaviour for elements of type <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        /// <summary>The element this behaviour is attached to, or null.</summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Behaviours of one element. Items added are attached to the element, items removed are
    /// detached from it.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new List<Behavior>();
        private DependencyObject _owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void AttachTo(DependencyObject owner)
        {
            if (ReferenceEquals(owner, _owner))
                return;
            DetachAll();
            _owner = owner;
            Sync();
        }

        internal void DetachAll()
        {
            foreach (var behavior in _attached)
                behavior.Detach();
            _attached.Clear();
            _owner = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Sync();

        // Brings the attached set in line with the items, whatever the kind of change.
        private void Sync()
        {
            for (int i = _attached.Count - 1; i >= 0; i--)
            {
                if (!Contains(_attached[i]))
                {
                    _attached[i].Detach();
                    _attached.RemoveAt(i);
                }
            }

            if (_owner == null)
                return;

            foreach (var behavior in this)
            {
                if (behavior == null || _attached.Contains(behavior))
                    continue;
                behavior.Attach(_owner);
                _attached.Add(behavior);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();

        /// <summary>The collection holds live behaviours, so it is never frozen.</summary>
        protected override bool FreezeCore(bool isChecking) => false;
    }

    /// <summary>Owner of the Behaviors attached property.</summary>
    public static class Interaction
    {
        // Registered under a name other than "Behaviors", so XAML goes through GetBehaviors
        // (which creates the collection) and adds to it, instead of reading the raw value.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("BehaviorCollection", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        /// <summary>The behaviours of an element, created on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as BehaviorCollection)?.DetachAll();
            (e.NewValue as BehaviorCollection)?.AttachTo(d);
        }
    }
}

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>Command that runs an action; it can always execute.</summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        // Never raised: whether the command can execute does not change.
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action();
    }
}
