using System;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// Describes models and the items of data sources; a platform may set its own Default.
    /// </summary>
    public class TypeDescriptorProvider
    {
        public static TypeDescriptorProvider Default { get; set; } = new TypeDescriptorProvider();

        public virtual ITypeDescriptor CreateFromType(Type type)
        {
            return new TypeDescriptorBuilder(type).Create();
        }
        /// <summary>
        /// A model that describes itself is asked; otherwise its runtime type is described.
        /// </summary>
        public virtual ITypeDescriptor CreateFromObject(object model)
        {
            if (model is ICustomTypeDescriptorProvider provider)
                return provider.GetTypeDescriptor();

            return CreateFromType(model.GetType());
        }
        /// <summary>
        /// A source that describes its items is asked; otherwise its item type is described
        /// (object when it has none).
        /// </summary>
        public virtual ITypeDescriptor CreateFromDataSource(object dataSource)
        {
            if (dataSource is ICustomItemTypeDescriptorProvider provider)
                return provider.CreateItemTypeDescriptor();

            return CreateFromType(CollectionHelper.GetItemType(dataSource) ?? typeof(object));
        }
    }
}
