using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FenraNix.UI.Components;

namespace Zalledor.UI.ViewModels
{
    /// <summary>
    /// Base of the program's view models: property changes and disposal.
    /// </summary>
    public abstract class AllarenViewModelBase : TreeRelationObjectBase, IDisposable
    {
        /// <summary>
        /// Stores the value and raises the change; false when the value was the same.
        /// </summary>
        protected bool SetValue<T>(string propertyName, ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            CallPropertyChanged(propertyName);
            return true;
        }
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null) => SetValue(propertyName, ref field, value);
        /// <summary>
        /// Stores the value through the setter (a value kept in a model) and raises the change;
        /// false when the value was the same.
        /// </summary>
        protected bool SetValue<T>(string propertyName, Func<T> getter, Action<T> setter, T value)
        {
            if (EqualityComparer<T>.Default.Equals(getter(), value))
                return false;

            setter(value);
            CallPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The child view model, created on first use as a child of this one.
        /// </summary>
        protected T GetOrCreateChild<T>(ref T field) where T : class, new()
        {
            if (field == null)
                SetChild((field = new T()) as TreeRelationObjectBase, true);
            return field;
        }

        /// <summary>
        /// Refreshes every binding of the view model.
        /// </summary>
        protected void CallAllPropertyChanged() => CallPropertyChanged(string.Empty);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
