/*
 * Binds a view model to one model object: the constructor runs the model through a null-argument
 * guard, then stores it in the read-only Model that the base class declares abstract.
 */
using VPhone.Framework;

using VPT = FenraNix.UI.Components.TreeRelationModelBase;

namespace VPhone.ViewModels
{
    public abstract class UIViewModel<T> : UIViewModelBase<T>
    {
        /// <summary>
        /// Set once in the constructor; never null.
        /// </summary>
        protected internal override T Model { get; }

        public UIViewModel(T model)
            : base()
        {
            AllarenGuard.ArgumentNotNull(model, "model");
            this.Model = model;
        }
    }
}
