using System;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// Describes the columns of a type: one for each of its properties.
    /// </summary>
    public class TypeColumnDescriptorProvider
    {
        public virtual ITypeColumnsDescriptor CreateFromType(Type type)
        {
            var builder = new TypeColumnsDescriptorBuilder();
            foreach (var property in TypeDescriptorProvider.Default.CreateFromType(type).Properties)
                builder.Add(property);
            return builder;
        }
    }
}
