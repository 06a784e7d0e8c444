using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// Collects the columns a source offers, in the order they are added.
    /// </summary>
    public class TypeColumnsDescriptorBuilder : ITypeColumnsDescriptor
    {
        private readonly List<TypeColumnDescriptor> _columns = new List<TypeColumnDescriptor>();

        public IReadOnlyList<TypeColumnDescriptor> Columns => _columns;

        public void Add(Type type, string name, string displayName, string description, IColumnDescriptor column)
        {
            _columns.Add(new TypeColumnDescriptor(type, name, displayName, description, column));
        }
        /// <summary>
        /// A property column, named for display by its UI display resource.
        /// </summary>
        public void Add(IPropertyDescriptor property)
        {
            Add(property.Type, property.Name, UIMemberDisplayDescriptorProvider.GetDescriptor(property).DisplayName, null, new PropertyColumnDescriptor(property));
        }
    }

    /// <summary>
    /// A column over a property: writable when the property has a setter and its list column is not
    /// marked Read; shown as an icon or image as its list column type says.
    /// </summary>
    internal class PropertyColumnDescriptor : IColumnDescriptor
    {
        private UIListColumnType ColumnType => Attributes.OfType<UIListColumnAttribute>().FirstOrDefault()?.ColumnType ?? UIListColumnType.Text;

        public IPropertyDescriptor Property { get; }
        public Type Type => Property.Type;
        public string Name => Property.Name;
        public IList<Attribute> Attributes => Property.Attributes ?? Array.Empty<Attribute>();
        public IRemoteColumnDescriptor Remote => null;
        public ICustomItemTypeColumnsDescriptorProvider CustomColumnProvider => null;

        public UIColumnDisplayType DisplayType
        {
            get
            {
                var columnType = ColumnType;
                if ((columnType & (UIListColumnType.Icon | UIListColumnType.IconOnly)) != 0)
                    return UIColumnDisplayType.Icon;
                if ((columnType & UIListColumnType.Image) != 0)
                    return UIColumnDisplayType.Image;
                return UIColumnDisplayType.Auto;
            }
        }

        public PropertyColumnDescriptor(IPropertyDescriptor property)
        {
            Property = property ?? throw new ArgumentNullException(nameof(property));
        }

        public void PrepareContext(DataSourceContext context)
        {
        }
        public bool CanUse(DataSourceContext context) => true;
        public bool CanWrite(DataSourceContext context, object component) => Property.Setter != null && (ColumnType & UIListColumnType.Read) == 0 && !(GetMember(component, "CanWrite") is false);
        public object GetValue(DataSourceContext context, object component) => component == null ? null : Property.Getter(component);
        public void SetValue(DataSourceContext context, object component, object value) => Property.Setter(component, value);
        public void FillCell(DataSourceContext context, UICell cell)
        {
            if (DisplayType == UIColumnDisplayType.Icon)
                cell.Icon = cell.Value;
            // The row's members named after the column + Color and + Icon give the cell's colour
            // and icon.
            if (GetMember(cell.Component, "Color") is UIColor color)
                cell.Color = color;
            if (GetMember(cell.Component, "Icon") is object icon)
                cell.Icon = icon;
        }
        /// <summary>
        /// The row's member named after the column with the suffix (FieldColumnNameCanWrite); null
        /// when the row has none.
        /// </summary>
        private object GetMember(object component, string suffix)
        {
            return component?.GetType().GetProperty(Name + suffix, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)?.GetValue(component, null);
        }
    }
}
