using System;
using System.ComponentModel;
using System.Linq.Expressions;
using FenraNix.UI.Components;

namespace Allaren.ViewModels.Common.Controllers
{
    /// <summary>
    /// Base of the module's screens: a tree-aware observable view model (screens nest in a crumb
    /// bar and in the analysis tree).
    /// </summary>
    public abstract class BaseViewModel : TreeRelationModelBase
    {
        /// <summary>
        /// Sets a property through its setter and raises its change.
        /// </summary>
        public void SetValue<T>(Expression<Func<T>> property, Action<T> setter, T value)
        {
            setter(value);
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name, default(T), value);
        }
    }
}
