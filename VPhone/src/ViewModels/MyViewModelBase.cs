/*
 * A view model base that runs work on the UI dispatcher and names properties by lambda expression
 * rather than by string. LoadOnBackground computes a value on a started task. It then writes the
 * value through the property's setter via CallOnUIThread, so the assignment always happens on
 * Program.CurrentDispatcher's thread.
 */
using System;
using System.Windows.Threading;
using System.Linq.Expressions;
using System.Threading.Tasks;

using VPhone.Data;
using VPhone.Framework;
using VPhone.Framework.Reflection;
using VPhone.Framework.ComponentModel;

namespace VPhone.ViewModels
{
    public class MyViewModelBase : FenraNix.UI.Components.TreeRelationModelBase
    {
        protected void CallOnUIThread(Action action)
        {
            // When called from another dispatcher's thread, Invoke runs the action synchronously
            // on the UI thread and blocks the caller until it ends. On the UI thread, the action
            // runs inline.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != Program.CurrentDispatcher)
                Program.CurrentDispatcher.Invoke(action);
            else
                action();
        }

        protected void LoadOnBackground<T>(Expression<Func<T>> propertyExpression, Func<T> loadValue)
        {
            AllarenGuard.ArgumentNotNull(propertyExpression, "propertyExpression");
            AllarenGuard.ArgumentNotNull(loadValue, "loadValue");

            var pi = VPhone.Framework.Reflection.Property.Get(propertyExpression);
            // The property must resolve and have a setter, because the loaded value is assigned by
            // reflection.
            if (pi == null || !pi.CanWrite)
                throw new ArgumentException("", "propertyExpression");

            Task task = new Task(() =>
            {
                T value = loadValue();
                CallOnUIThread(() => pi.SetValue(this, value, null));
            });
            task.Start();
        }

        /// <summary>
        /// Hides the base member and turns an expression such as () =&gt; Name into the string name
        /// before forwarding.
        /// </summary>
        protected new void CallPropertyChanged<T>(Expression<Func<T>> e)
        {
            this.CallPropertyChanged(VPhone.Framework.Reflection.Property.Name(e));
        }

        protected new bool SetValue<T>(Expression<Func<T>> name, ref T field, T value)
        {
            return this.SetValue(VPhone.Framework.Reflection.Property.Name(name), ref field, value);
        }
    }
}
