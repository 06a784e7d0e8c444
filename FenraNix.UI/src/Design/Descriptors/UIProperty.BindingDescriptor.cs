using FenraNix.UI.ComponentModel;

namespace FenraNix.UI.Design.Descriptors
{
    public partial class UIProperty
    {
        /// <summary>
        /// The member's descriptor, for bindings to it.
        /// </summary>
        public IPropertyDescriptor BindingDescriptor => Descriptor.Property;
    }
}
