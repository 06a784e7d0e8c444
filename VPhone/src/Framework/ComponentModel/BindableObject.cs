using System.Collections.Generic;

namespace VPhone.Framework.ComponentModel
{
    /// <summary>
    /// An object announcing changes of its properties (FenraNix.UI's BindableObjectBase).
    /// </summary>
    public abstract class BindableObject : FenraNix.UI.Components.BindableObjectBase
    {
        /// <summary>Sets the field and raises the change; false when the value is the same.</summary>
        protected bool SetValue<T>(string propertyName, ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            CallPropertyChanged(propertyName);
            return true;
        }
    }
}
