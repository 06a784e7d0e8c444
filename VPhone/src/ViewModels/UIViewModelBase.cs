/*
 * Two view model bases. UIViewModel can raise a change notification for every property on the UI
 * thread, and UIViewModelBase<T> adds an abstract Model that subclasses supply.
 */
using System;

using FenraNix.UI.Components;

namespace VPhone.ViewModels
{
    public abstract class UIViewModelBase<T> : UIViewModel
    {
        protected internal abstract T Model { get; }

        protected UIViewModelBase() : base() { }
    }

    public abstract class UIViewModel : FenraNix.UI.Components.TreeRelationModelBase
    {
        internal void CallPropertyChanged()
        {
            // An empty property name tells bindings that all properties changed, and it is raised
            // on the dispatcher thread.
            this.CallOnUIThread(() => base.CallPropertyChanged(""));
        }

        protected void CallOnUIThread(Action action)
        {
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != Program.CurrentDispatcher)
                Program.CurrentDispatcher.Invoke(action);
            else
                action();
        }
    }
}
