/*
 * Tests how TypeDescriptorBuilder exports a type's members and how display names and list columns
 * are derived from them. Names supplies the resource texts that UIDisplay points at, keyed by the
 * type name, by Type_Member and by Enum_Value; a member without a key falls back to its own name.
 * The column tests pass the properties through TypeColumnsDescriptorBuilder and then read, write
 * and fill cells of an Item.
 */
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using Xunit;

namespace FenraNix.UI.Tests
{
    public class TypeDescriptorTests
    {
        /// <summary>
        /// Resource source for UIDisplay, looked up by key: Item.Title uses Item_Title.
        /// </summary>
        private static class Names
        {
            public static string Item => "An item";
            public static string Item_Title => "Title text";
            public static string Kind_Big => "Big one";
        }

        [UIDisplay(typeof(Names))]
        private enum Kind { Small, Big }

        [UIDisplay(typeof(Names))]
        private class Item
        {
            [UIListColumn(0)]
            public string Title { get; set; }
            [UIListColumn(UIListColumnType.Icon)]
            public Kind Kind { get; set; }
            [UIListColumn(UIListColumnType.Read)]
            public int Locked { get; set; }
            /// <summary>
            /// A getter-only property: exported like the others, but read-only as a column.
            /// </summary>
            public int Count => 3;
            public void Run() { }
        }

        [Fact]
        public void Builder_ExportsMembersAndAttributes_AsAsked()
        {
            var full = new TypeDescriptorBuilder(typeof(Item)).Create();
            // Properties come in declaration order and include the read-only Count; the method Run
            // is exported separately.
            Assert.Equal(new[] { "Title", "Kind", "Locked", "Count" }, full.Properties.Select(x => x.Name));
            Assert.Contains(full.Methods, x => x.Name == "Run");
            Assert.Contains(full.Attributes, x => x is UIDisplayAttribute);

            // With both flags false the type's own members stay out, so bare holds only the
            // property added by hand.
            var builder = new TypeDescriptorBuilder(typeof(Item), false, false);
            builder.Properties.Add(DelegatePropertyDescriptor.Create<Item>("Upper", typeof(string), "Upper title", x => x.Title.ToUpperInvariant(), null));
            var bare = builder.Create();
            // Clearing after Create leaves bare as it is.
            builder.Properties.Clear();

            var upper = Assert.Single(bare.Properties);
            Assert.Equal("AB", upper.Getter(new Item { Title = "ab" }));
            // No setter was passed, so the property is read-only.
            Assert.Null(upper.Setter);
            Assert.Equal("Upper title", UIMemberDisplayDescriptorProvider.GetDescriptor(upper).DisplayName);
        }

        [Fact]
        public void DisplayNames_ComeFromTheUIDisplayResource_ElseTheName()
        {
            var properties = TypeDescriptorProvider.Default.CreateFromType(typeof(Item)).Properties;

            Assert.Equal("An item", UIMemberDisplayDescriptorProvider.GetDescriptor(typeof(Item)).DisplayName);
            Assert.Equal("Title text", UIMemberDisplayDescriptorProvider.GetDescriptor(properties[0]).DisplayName);
            Assert.Equal("Locked", UIMemberDisplayDescriptorProvider.GetDescriptor(properties[2]).DisplayName);
            Assert.Equal("Big one", UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(Kind.Big).DisplayName);
            // (Kind)7 names no member, so the result is null, not a fallback text.
            Assert.Null(UIMemberDisplayDescriptorProvider.TryGetDescriptorForEnumValue((Kind)7));
        }

        [Fact]
        public void Columns_FromProperties_HaveDisplayTypesAndWriteAccess()
        {
            var builder = new TypeColumnsDescriptorBuilder();
            // The properties come from a BindingList<Item>, that is, from the list's item type.
            foreach (var property in TypeDescriptorProvider.Default.CreateFromDataSource(new BindingList<Item>()).Properties)
                builder.Add(property);
            var columns = builder.Columns.ToDictionary(x => x.Name);
            var context = new DataSourceContext(null);
            var item = new Item { Title = "t", Kind = Kind.Big };

            Assert.Equal("Title text", columns["Title"].DisplayName);
            Assert.Equal(UIColumnDisplayType.Auto, columns["Title"].Column.DisplayType);
            Assert.Equal(UIColumnDisplayType.Icon, columns["Kind"].Column.DisplayType);
            Assert.True(columns["Title"].Column.CanWrite(context, item));
            // UIListColumnType.Read makes Locked read-only although it has a setter; Count has no
            // setter at all.
            Assert.False(columns["Locked"].Column.CanWrite(context, item));
            Assert.False(columns["Count"].Column.CanWrite(context, item));

            columns["Title"].Column.SetValue(context, item, "new");
            Assert.Equal("new", columns["Title"].Column.GetValue(context, item));

            var cell = new UICell(item, columns["Kind"].Column.GetValue(context, item));
            // For an Icon column, FillCell puts the cell's value into Icon.
            columns["Kind"].Column.FillCell(context, cell);
            Assert.Equal(Kind.Big, cell.Icon);
        }
    }
}
