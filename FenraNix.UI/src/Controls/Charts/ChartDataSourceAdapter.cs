/*
 * Reads the chart's rows and chooses the members the chart plots. SetDataSourceAsync clears every
 * earlier choice, fetches the rows (asynchronously when the source offers it), then runs
 * ApplyMembers. UpdateDataSource re-reads only synchronous sources and picks the members again
 * only when the rows differ. The Preferred members are read inside ApplyMembers, so they take
 * effect at the next data source set or row change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.UI.Controls.Charts
{
    /// <summary>
    /// Turns a chart's data source into rows and picks the series, argument and value fields: the
    /// preferred ones when the rows have them, else the argument is the first field that is not a
    /// number and the value the first number. A tuple gives (argument, value) or (series,
    /// argument, value).
    /// </summary>
    public class ChartDataSourceAdapter
    {
        public string PreferredSeriesMember { get; set; }
        public string PreferredArgumentMember { get; set; }
        public string PreferredValueMember { get; set; }

        public object DataSource { get; private set; }
        /// <summary>
        /// The rows read from DataSource.
        /// </summary>
        public IEnumerable ActiveDataSource { get; private set; }
        public string SeriesMember { get; private set; }
        public string ArgumentMember { get; private set; }
        public string ValueMember { get; private set; }
        public Type ArgumentType { get; private set; }

        public async Task SetDataSourceAsync(object dataSource)
        {
            DataSource = dataSource;
            // Cleared first so that a null source leaves no rows or members from the previous
            // source.
            ActiveDataSource = null;
            SeriesMember = ArgumentMember = ValueMember = null;
            ArgumentType = null;
            if (dataSource == null)
                return;

            ActiveDataSource = dataSource is IDataSourceWithAsyncGetList a ? await a.GetListAsync() : ToList(dataSource);
            ApplyMembers();
        }

        /// <summary>
        /// Reads the rows again; true when they differ from the ones read before.
        /// </summary>
        public bool UpdateDataSource()
        {
            // Asynchronous sources are never re-read here; they report no change.
            if (DataSource == null || DataSource is IDataSourceWithAsyncGetList)
                return false;

            var rows = ToList(DataSource);
            var old = ActiveDataSource?.Cast<object>().ToList();
            // Rows are compared item by item with Equals. The same row objects in the same order
            // count as unchanged even if their property values were edited. With no earlier rows,
            // any read counts as a change.
            if (old != null && old.SequenceEqual(rows.Cast<object>()))
                return false;

            ActiveDataSource = rows;
            ApplyMembers();
            return true;
        }

        private static IList ToList(object dataSource)
        {
            if (dataSource is IListSource ls)
                return ls.GetList();
            if (dataSource is IEnumerable e)
                return e.Cast<object>().ToList();
            // A single object that is not a collection becomes a one-row list.
            return new[] { dataSource };
        }

        private void ApplyMembers()
        {
            var type = CollectionHelper.GetItemType(ActiveDataSource);
            var first = ActiveDataSource.Cast<object>().FirstOrDefault();
            // Descriptors come from the first row when there is one, else from the item type, else
            // none. So an empty source of unknown type yields no members.
            var properties = (first != null ? TypeDescriptor.GetProperties(first) : type != null ? TypeDescriptor.GetProperties(type) : PropertyDescriptorCollection.Empty).Cast<PropertyDescriptor>().ToList();
            var names = properties.Select(x => x.Name).ToList();

            // A preferred member counts only when the rows have it; otherwise the automatic choice
            // below applies.
            string Pick(string preferred) => preferred != null && names.Contains(preferred) ? preferred : null;

            SeriesMember = Pick(PreferredSeriesMember);
            ArgumentMember = Pick(PreferredArgumentMember);
            ValueMember = Pick(PreferredValueMember);

            // When descriptors yield no names for a tuple type, its reflected property names are
            // used. The properties list stays empty then, so the argument falls back to the first
            // name.
            if (type != null && type.IsGenericType && type.FullName.StartsWith("System.Tuple`", StringComparison.Ordinal) && names.Count == 0)
                names = type.GetProperties().Select(x => x.Name).ToList();
            // Needs exactly these names in this order; a tuple with more items takes the general
            // rule.
            if (names.SequenceEqual(new[] { "Item1", "Item2", "Item3" }))
            {
                SeriesMember ??= "Item1";
                ArgumentMember ??= "Item2";
                ValueMember ??= "Item3";
            }
            else if (names.SequenceEqual(new[] { "Item1", "Item2" }))
            {
                ArgumentMember ??= "Item1";
                ValueMember ??= "Item2";
            }

            // Rows with Name (string) and Amount (decimal) give argument Name and value Amount.
            // Rows with Year (int) and Total (double) have no non-number, so the argument is Year
            // and the value is Total, the first other number.
            ArgumentMember ??= properties.FirstOrDefault(x => !IsNumber(x.PropertyType))?.Name ?? names.FirstOrDefault();
            ValueMember ??= properties.FirstOrDefault(x => IsNumber(x.PropertyType) && x.Name != ArgumentMember)?.Name;

            var argument = properties.FirstOrDefault(x => x.Name == ArgumentMember);
            // Nullable is unwrapped, so an int? argument reports int. A tuple argument found only
            // by reflection takes its type from the item type. With no argument member,
            // ArgumentType is null.
            ArgumentType = argument == null ? type?.GetProperty(ArgumentMember ?? "")?.PropertyType : Nullable.GetUnderlyingType(argument.PropertyType) ?? argument.PropertyType;
        }

        private static bool IsNumber(Type type)
        {
            // An int? property counts as a number. Type.GetTypeCode reports an enum by its
            // underlying type, so enum properties count too; char and bool do not.
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
                case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
