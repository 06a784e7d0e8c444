using VPhone.Framework;

namespace VPhone.ViewModels
{
    public abstract class UIViewModelElement<T> : UIViewModelBase<T>
    {
        protected UIViewModelElement() : base() { }

        // Nie ustawiamy wartości, ponieważ jest ona pobierana z parenta dynamicznie
        protected internal override T Model { get { return this.GetParent<UIViewModel<T>>().Model; } }
    }
}
