using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// A member as the UI sees it: name, value type, the type it belongs to and its attributes.
    /// </summary>
    public interface IMemberDescriptor
    {
        string Name { get; }
        Type Type { get; }
        Type ComponentType { get; }
        IList<Attribute> Attributes { get; }
    }
    public interface IPropertyDescriptor : IMemberDescriptor
    {
        Func<object, object> Getter { get; }
        /// <summary>
        /// Null for a read-only property.
        /// </summary>
        Action<object, object> Setter { get; }
    }
    /// <summary>
    /// A method; Type is its return type.
    /// </summary>
    public interface IMethodDescriptor : IMemberDescriptor
    {
        object Invoke(object component, object[] arguments);
    }
    public interface ITypeDescriptor : IMemberDescriptor
    {
        IReadOnlyList<IPropertyDescriptor> Properties { get; }
        IReadOnlyList<IMethodDescriptor> Methods { get; }
    }

    /// <summary>
    /// A list column: reads (and maybe writes) its value from a row component, fills the cell,
    /// and may need data prepared by the source before rows are read.
    /// </summary>
    public interface IColumnDescriptor
    {
        Type Type { get; }
        string Name { get; }
        UIColumnDisplayType DisplayType { get; }
        IList<Attribute> Attributes { get; }
        /// <summary>
        /// Set when the column's value is a key whose record is fetched in batches.
        /// </summary>
        IRemoteColumnDescriptor Remote { get; }
        /// <summary>
        /// Set when the column has columns of its own.
        /// </summary>
        ICustomItemTypeColumnsDescriptorProvider CustomColumnProvider { get; }

        void PrepareContext(DataSourceContext context);
        bool CanUse(DataSourceContext context);
        bool CanWrite(DataSourceContext context, object component);
        object GetValue(DataSourceContext context, object component);
        void SetValue(DataSourceContext context, object component, object value);
        void FillCell(DataSourceContext context, UICell cell);
    }
    /// <summary>
    /// Batched read of related records: keys are included while rows are read, fetched at the end,
    /// then each value is turned into the component its nested columns read.
    /// </summary>
    public interface IRemoteColumnDescriptor
    {
        void PrepareContext(DataSourceContext context);
        void ReadBegin(DataSourceContext context);
        void ReadInclude(DataSourceContext context, object value);
        Task ReadEndAsync(DataSourceContext context);
        object GetNestedColumnComponent(DataSourceContext context, object value);
    }
    /// <summary>
    /// A column reached through another column; Current is the column at the end of the path.
    /// </summary>
    public interface INestedColumnDescriptor : IColumnDescriptor
    {
        IColumnDescriptor Parent { get; }
        IColumnDescriptor Current { get; }
    }

    public interface ITypeColumnsDescriptor
    {
        IReadOnlyList<TypeColumnDescriptor> Columns { get; }
    }
    public class TypeColumnDescriptor
    {
        public Type Type { get; }
        public string Name { get; }
        public string DisplayName { get; }
        public string Description { get; }
        public IColumnDescriptor Column { get; }

        public TypeColumnDescriptor(Type type, string name, string displayName, string description, IColumnDescriptor column)
        {
            Type = type;
            Name = name;
            DisplayName = displayName;
            Description = description;
            Column = column;
        }
    }
}
