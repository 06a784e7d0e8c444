/*
 * Covers the static helpers of FenraNix.Utils: conversion with defaults, range clamping,
 * first-non-empty picks, list synchronization and collection queries, and proxy lists that write
 * through to a source. It also covers reflection by member name, date arithmetic, and text, stream
 * and JSON helpers. The private Model class is the target for reflection, synchronization and JSON
 * round trips. It includes an internal property and a private method that are reached only with
 * the non-public flag. Each fact is independent and only asserts return values or the state of its
 * own objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenraNix.Utils;
using Xunit;

namespace FenraNix.Tests
{
    public class SharedUtilsTests
    {
        private class Model
        {
            public string Name { get; set; }
            public List<int> Items { get; set; } = new List<int>();
            public int Count { get; set; }
            internal int Hidden => 42;
            private bool IsOdd(int v) => v % 2 == 1;
        }

        [Fact]
        public void TryChangeTypeFollowsTheConversionRules()
        {
            // Null converts to a reference or nullable type, and DBNull counts as null. Null to a
            // non-nullable int fails, and a failed parse returns false and sets the result to
            // null.
            Assert.True(DataHelper.TryChangeType(null, typeof(string), out var r) && r == null);
            Assert.True(DataHelper.TryChangeType(DBNull.Value, typeof(int?), out r) && r == null);
            Assert.False(DataHelper.TryChangeType(null, typeof(int), out _));
            Assert.True(DataHelper.TryChangeType("12", typeof(int), out r) && (int)r == 12);
            Assert.False(DataHelper.TryChangeType("abc", typeof(int), out r));
            Assert.Null(r);
            // Enum targets accept a name in any case or the underlying number, so 2 maps to
            // Tuesday.
            Assert.Equal(DayOfWeek.Friday, DataHelper.TryChangeTypeDefault("friday", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Tuesday, DataHelper.TryChangeTypeDefault(2, DayOfWeek.Monday));
            // The Guid parses from its string form, so the random default is not used.
            Assert.Equal(Guid.Empty, DataHelper.TryChangeTypeDefault(Guid.Empty.ToString(), Guid.NewGuid()));
            // Invariant culture: a dot is the decimal separator.
            Assert.Equal(1.5m, DataHelper.TryChangeTypeDefault("1.5", (decimal?)null));
            Assert.Equal("2.5", DataHelper.TryChangeTypeDefault(2.5, (string)null));
            // A Type argument picks the object overload, not the generic one with T = Type.
            Assert.Equal(7L, DataHelper.TryChangeTypeDefault("7", typeof(long)));
            // The three-argument overload returns the given fallback -1 when "x" does not parse as
            // int.
            Assert.Equal(-1, DataHelper.TryChangeTypeDefault("x", typeof(int), -1));
            Assert.Equal("d", DataHelper.TryChangeTypeDefault<string>(null, "d"));
        }

        [Fact]
        public void RangesAndFirstTexts()
        {
            // ValueToRange clamps: 7 in [0, 3] gives 3, and -2.5 gives 0. A TimeSpan already
            // inside the range comes back unchanged.
            Assert.Equal(3, 7.ValueToRange(0, 3));
            Assert.Equal(0m, (-2.5m).ValueToRange(0, 3));
            Assert.Equal(TimeSpan.FromHours(1), TimeSpan.FromHours(1).ValueToRange(TimeSpan.Zero, TimeSpan.FromDays(1)));
            // Max of 0, 2 and 1 seconds is 2 seconds. Min with no arguments throws
            // ArgumentException rather than returning a default.
            Assert.Equal(TimeSpan.FromSeconds(2), DataHelper.Max(TimeSpan.Zero, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(1)));
            Assert.Throws<ArgumentException>(() => DataHelper.Min<int>());
            // FirstNotNullOrEmpty accepts the blank " ". The WhiteSpace variant skips it and moves
            // on to "a", or returns null when nothing qualifies.
            Assert.Equal(" ", DataHelper.FirstNotNullOrEmpty(null, "", " ", "a"));
            Assert.Equal("a", DataHelper.FirstNotNullOrEmptyWhiteSpace(null, "", " ", "a"));
            Assert.Null(DataHelper.FirstNotNullOrEmptyWhiteSpace(" "));
            Assert.Equal("-", ((object)null).ToStringDefault("-"));
        }

        [Fact]
        public void SynchronizeWithOrderReusesMovesInsertsAndTrims()
        {
            var b = new Model { Name = "b" };
            var c = new Model { Name = "c" };
            // Destination starts as c, x, b, b. Matching items are reused and moved into source
            // order, so the existing b and c land at indexes 1 and 2 and the second "b" model is
            // reused too. Only "a" has no match and is created, and the unmatched x is dropped,
            // giving a, b, c, b with one creation.
            var destination = new List<Model> { c, new Model { Name = "x" }, b, new Model { Name = "b" } };
            var created = 0;
            CollectionHelper.SynchronizeWithOrder(new[] { "a", "b", "c", "b" }, destination,
                (s, d) => s == d.Name, s => { created++; return new Model { Name = s }; });

            Assert.Equal("abcb", string.Concat(destination.Select(x => x.Name)));
            Assert.Equal(1, created);
            Assert.Same(b, destination[1]);
            Assert.Same(c, destination[2]);

            // An empty source trims every item, so the factory is never called.
            CollectionHelper.SynchronizeWithOrder(new string[0], destination, (s, d) => true, s => null);
            Assert.Empty(destination);
        }

        [Fact]
        public void CollectionRules()
        {
            // SequenceEqual compares items in order across different collection types, and a null
            // sequence is not equal even to an empty one.
            Assert.True(CollectionHelper.SequenceEqual(new[] { 1, 2 }, new List<int> { 1, 2 }));
            Assert.False(CollectionHelper.SequenceEqual(new[] { 1, 2 }, new[] { 2, 1 }));
            Assert.False(CollectionHelper.SequenceEqual(null, new int[0]));
            Assert.Equal(new[] { 1, 2, 3 }, CollectionHelper.Combine(new[] { 1 }, new List<int> { 2, 3 }));
            // Returns the first item whose key was already seen: keys a, b, b, a make "b2" the
            // first repeat, ahead of "a2".
            Assert.Equal("b2", new[] { "a1", "b1", "b2", "a2" }.GetFirstNonuniqueOrDefault(x => x[0]));

            // GetItemType reads the element type of a generic list, gives object for a non-generic
            // list, and gives null for a non-collection.
            Assert.Equal(typeof(int), CollectionHelper.GetItemType(new List<int>()));
            Assert.Equal(typeof(object), CollectionHelper.GetItemType(new ArrayList()));
            Assert.Null(CollectionHelper.GetItemType(new object()));
            Assert.Equal(typeof(string), typeof(string[]).GetItemType());

            // Arrays and read-only wrappers allow neither add nor remove. Passing true makes
            // AllowAdd false for a list of Stream, which has no default constructor, and true for
            // a list of Model.
            Assert.False(new int[1].AllowAdd());
            Assert.False(new int[1].AllowRemove());
            Assert.False(new List<int>().AsReadOnly().AllowAdd());
            Assert.True(new List<Stream>().AllowAdd());
            Assert.False(new List<Stream>().AllowAdd(true));
            Assert.True(new List<Model>().AllowAdd(true));
            Assert.True(new ArrayList().AllowRemove());
        }

        [Fact]
        public void ProxyListsWriteThroughToTheSource()
        {
            var source = new ArrayList { "a" };
            // Added strings are stored in the ArrayList itself, and an object that is not a string
            // throws InvalidCastException.
            var cast = source.ToCastListFormCollection<string, object>();
            cast.Add("b");
            Assert.Equal(new object[] { "a", "b" }, source.Cast<object>());
            Assert.Throws<InvalidCastException>(() => cast.Add(new object()));

            // Each source string is read as a new Model. An added Model is written back through
            // the second delegate, so adding c stores "c!" at source index 2.
            var models = source.ToTransformProxyListFormCollection<string, Model>(x => new Model { Name = x }, m => m.Name + "!", m => null);
            Assert.Equal("a", models[0].Name);
            models.Add(new Model { Name = "c" });
            Assert.Equal("c!", source[2]);

            var typed = new List<string> { "x" };
            // The selector proxy is live: an item added to the source later shows up as its
            // length.
            var selected = typed.ToSelectorProxyList(x => x.Length);
            typed.Add("yy");
            Assert.Equal(new[] { 1, 2 }, selected);
        }

        [Fact]
        public void ReflectionByName()
        {
            var model = new Model { Count = 3 };
            // GetPropertyValue finds only public members and throws for the internal Hidden.
            // Passing true to PropertyUtils.GetValue reads Hidden and returns 42.
            Assert.Equal(3, model.GetPropertyValue("Count"));
            Assert.Equal(42, PropertyUtils.GetValue(model, "Hidden", true));
            Assert.Throws<MissingMemberException>(() => model.GetPropertyValue("Hidden"));
            // TryGetPropertyValue returns the supplied default "n" for a missing property and null
            // for a null target.
            Assert.Equal("n", TypeUtils.TryGetPropertyValue(model, "Missing", false, "n"));
            Assert.Null(((object)null).TryGetPropertyValue("Count"));
            PropertyUtils.SetValue(model, "Name", false, "z");
            Assert.Equal("z", model.Name);
            Assert.Null(TypeUtils.GetProperty(typeof(Model), "Hidden", false, false));
            Assert.Null(MethodUtils.Get(typeof(Model), "Nope", false, true));
            Assert.False(typeof(Stream).HasDefaultConstructor());

            // Finds the private IsOdd by name, non-public flag and int parameter. BuildDelegate
            // then wraps it as a delegate that takes the instance and the argument as objects.
            var isOdd = (Func<object, object, bool>)MethodUtils.BuildDelegate(TypeUtils.GetMethod(model, "IsOdd", true, null, new[] { typeof(int) }));
            Assert.True(isOdd(model, 3));

            // Built-in types are written with their C# aliases, and a nested type is joined to its
            // outer class with a dot.
            Assert.Equal("System.Collections.Generic.Dictionary<string, int?[]>", typeof(Dictionary<string, int?[]>).GetFullGenericNameOrAlias());
            Assert.Equal("FenraNix.Tests.SharedUtilsTests.Model", MemberUtils.GetFullGenericNameOrAlias(typeof(Model)));
        }

        [Fact]
        public void DatesClampAndTruncate()
        {
            // SafeAdd clamps at MinValue and MaxValue instead of throwing. One month after 31
            // January 2024 is 29 February, and one more day is 1 March.
            Assert.Equal(DateTime.MinValue, DateTime.MinValue.SafeAdd(DateTimePrecision.Day, -1));
            Assert.Equal(DateTime.MaxValue, DateTime.MaxValue.AddDays(-1).SafeAdd(DateTimePrecision.Month, 2));
            Assert.Equal(new DateTime(2024, 3, 1), new DateTime(2024, 1, 31).SafeAdd(DateTimePrecision.Month, 1).SafeAdd(DateTimePrecision.Day, 1));
            var d = new DateTime(2024, 5, 17, 13, 45, 10, DateTimeKind.Utc);
            // RoundTo truncates to the start of the unit, so 17 May 13:45:10 becomes 1 May at
            // midnight, and the Utc kind is kept.
            Assert.Equal(new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc), d.RoundTo(DateTimePrecision.Month));
            Assert.Equal(DateTimeKind.Utc, d.RoundTo(DateTimePrecision.Day).Kind);
        }

        [Fact]
        public void TextStreamsAndJson()
        {
            // The save method closes the stream, as writers do.
            var text = StreamHelper.SaveToString(s => { using (var w = new StreamWriter(s, new UTF8Encoding(true))) w.Write("zażółć"); });
            // The non-ASCII text comes back unchanged, even though the writer emits a UTF-8
            // byte-order mark.
            Assert.Equal("zażółć", text);
            string read = null;
            // Restoring from a null string gives the callback an empty stream, which reads as "".
            StreamHelper.RestoreFromString(s => read = new StreamReader(s).ReadToEnd(), null);
            Assert.Equal("", read);

            var json = ModelManager.ToString(new Model { Name = "m" });
            // The output keeps only Name: the empty Items list and the zero Count are left out.
            Assert.Equal("{\"Name\":\"m\"}", json);
            Assert.Equal(new[] { 1 }, ModelManagerHelper<Model>.FromString("{\"Items\":[1],\"Count\":2}").Items);
            // b is removed because its only content is an empty array, so removal works through
            // nested objects.
            Assert.Equal("{\"a\":1}", ModelManager.RemoveEmptyKeys("{\"a\":1,\"b\":{\"c\":[]}}"));

            // Each of /, : and ? becomes an underscore.
            Assert.Equal("a_b_c_", PathHelper.CorrectFileName("a/b:c?"));

            // AppendTabLine indents each line of a multi-line text by the tab count.
            // AppendTabFormatLine formats the text, with {{ giving a literal brace. AppendMany
            // joins the mapped items with the separator and adds no trailing newline.
            var sb = new StringBuilder().AppendTabLine(2, "x\r\ny").AppendTabFormatLine(1, "{0}{{", 5).AppendMany(",", new[] { 1, 2 }, i => "#" + i);
            Assert.Equal("\t\tx" + Environment.NewLine + "\t\ty" + Environment.NewLine + "\t5{" + Environment.NewLine + "#1,#2", sb.ToString());
        }
    }
}
