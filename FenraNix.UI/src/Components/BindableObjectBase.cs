using System.ComponentModel;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// Base of a plain bindable object that raises its own property changes.
    /// </summary>
    public abstract class BindableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty name refreshes every binding.
        /// </summary>
        protected void CallPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
