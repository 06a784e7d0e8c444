/*
 * Checks ExportComponentManager over MEF catalogs. It lists exports by contract type and optional
 * contract name, caches or creates instances, accepts hand-registered components, and reports
 * changes through ExportCollectionChanged. The exported types declared here give the catalog two
 * IGreeter parts. One of them also carries the contract name "loud" and imports an IClock, so
 * satisfying imports can be checked. Each fact builds its own manager over an AssemblyCatalog of
 * this test assembly or over an AggregateCatalog, so every fact starts from a known set of parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using FenraNix.ComponentModel.Composition;
using Xunit;

namespace FenraNix.Tests
{
    public interface IGreeter { string Greet(); }
    public interface IClock { int Now { get; } }

    [Export(typeof(IClock))]
    public class FixedClock : IClock { public int Now => 7; }

    [Export(typeof(IGreeter))]
    public class PlainGreeter : IGreeter { public string Greet() => "hi"; }

    /// <summary>
    /// Two exports on one part: an unnamed one and one named "loud". The unnamed listing still
    /// yields this part once, next to PlainGreeter.
    /// </summary>
    [Export(typeof(IGreeter))]
    [Export("loud", typeof(IGreeter))]
    public class LoudGreeter : IGreeter
    {
        [Import] public IClock Clock { get; set; }
        public string Greet() => "HI " + Clock.Now;
    }

    public class CompositionTests
    {
        /// <summary>
        /// Scans this test assembly, so the [Export] types declared above become parts of the
        /// catalog.
        /// </summary>
        private static AssemblyCatalog TestCatalog() => new AssemblyCatalog(typeof(CompositionTests).Assembly);

        [Fact]
        public void FindsCreatesAndListsExportsOfACatalog()
        {
            var manager = new ExportComponentManager(TestCatalog());

            var greeters = manager.GetExports<IGreeter>().ToList();
            // Ordering by type name keeps the check independent of the order in which the catalog
            // yields parts.
            Assert.Equal(new[] { typeof(LoudGreeter), typeof(PlainGreeter) }, greeters.Select(x => x.ValueType).OrderBy(x => x.Name));
            var loud = greeters.Single(x => x.ValueType == typeof(LoudGreeter));
            // Imports of the part are satisfied from the same catalog.
            Assert.Equal("HI 7", loud.Instance.Greet());
            // Instance returns the same object on each listing, while CreateInstance builds a new
            // object per call.
            Assert.Same(loud.Instance, manager.GetExports<IGreeter>().Single(x => x.ValueType == typeof(LoudGreeter)).Instance);
            Assert.NotSame(loud.CreateInstance(), loud.CreateInstance());
            // An export without a contract name gets a default location built from the contract
            // type, an empty name and the part type.
            Assert.Equal(ExportComponentDefinition.GetDefaultUri(typeof(IGreeter), "", typeof(LoudGreeter)), loud.Location);
            Assert.Equal(typeof(LoudGreeter).FullName, loud.ValueTypeFullName);
            Assert.Same(typeof(LoudGreeter).Assembly, loud.Assembly);
        }

        [Fact]
        public void ContractNamesSelectExportsAndManyListsEachOnce()
        {
            var manager = new ExportComponentManager(TestCatalog());

            var named = manager.GetExports<IGreeter>("loud").Single();
            Assert.Equal(typeof(LoudGreeter), named.ValueType);
            Assert.Equal(ExportComponentDefinition.GetDefaultUri(typeof(IGreeter), "loud", typeof(LoudGreeter)), named.Location);
            Assert.Empty(manager.GetExports<IGreeter>("none"));

            // A repeated contract name counts once: null (the unnamed contract) yields both
            // greeters and "loud" yields the named export, so both name lists give three results.
            // The single null entry for IClock yields the FixedClock instance.
            Assert.Equal(3, manager.GetManyExports<IGreeter>(new[] { null, "loud", null }).Count());
            Assert.Equal(3, manager.GetManyExports(new string[] { null, "loud" }, typeof(IGreeter)).Count());
            Assert.Equal(new[] { 7 }, manager.GetManyExportInstances<IClock>(new string[1]).Select(x => x.Now));
        }

        [Fact]
        public void RegisteredComponentsAreListedAndReportedAsChanges()
        {
            var manager = new ExportComponentManager(TestCatalog());
            var changes = new List<Type>();
            manager.ExportCollectionChanged += (s, e) => changes.AddRange(e.ChangedContractsTypes);
            var clock = new FixedClock();
            // The first argument is null, and the component appears in the unnamed listing but not
            // under "named". The factory returns the same clock object, so CreateInstance hands
            // back that exact instance.
            var component = new ExportComponent<IClock>(null, typeof(IClock), typeof(FixedClock),
                ExportComponentDefinition.GetDefaultUri(typeof(IClock), "1", typeof(FixedClock)), () => clock, typeof(FixedClock).Assembly);

            manager.Register(component);
            Assert.Contains(component, manager.GetExports<IClock>());
            Assert.DoesNotContain(component, manager.GetExports<IClock>("named"));
            Assert.Same(clock, component.CreateInstance());

            // Unregister returns true only for a component it holds; the second call finds
            // nothing. Register and the successful Unregister each raise the event naming IClock,
            // giving the two entries checked below.
            Assert.True(manager.Unregister(component));
            Assert.False(manager.Unregister(component));
            Assert.DoesNotContain(component, manager.GetExports<IClock>());
            Assert.Equal(new[] { typeof(IClock), typeof(IClock) }, changes);
        }

        [Fact]
        public void CatalogChangesResetTheListAndNameTheContractTypes()
        {
            var aggregate = new AggregateCatalog();
            var manager = new ExportComponentManager(aggregate);
            ExportCollectionChangedEventArgs args = null;
            manager.ExportCollectionChanged += (s, e) => args = e;
            // The manager starts empty over the empty aggregate. Adding a catalog raises the event
            // with the contract types of the new parts, and the next lookup sees them.
            Assert.Empty(manager.GetExports<IGreeter>());

            aggregate.Catalogs.Add(new TypeCatalog(typeof(PlainGreeter)));

            Assert.Equal(new[] { typeof(IGreeter) }, args.ChangedContractsTypes);
            Assert.Single(manager.GetExports<IGreeter>());
        }

        [Fact]
        public void DefaultUriIsStableAndEscapesTypeNames()
        {
            // The name contains a space and a slash and the part type is generic, yet the path has
            // exactly three segments, so the pieces are escaped rather than splitting the path.
            // Equal inputs give equal URIs, and a different name gives a different one.
            var uri = ExportComponentDefinition.GetDefaultUri(typeof(IGreeter), "a b/c", typeof(List<int>));
            Assert.Equal(uri, ExportComponentDefinition.GetDefaultUri(typeof(IGreeter), "a b/c", typeof(List<int>)));
            Assert.NotEqual(uri, ExportComponentDefinition.GetDefaultUri(typeof(IGreeter), "a b", typeof(List<int>)));
            Assert.Equal(3, uri.AbsolutePath.Trim('/').Split('/').Length);
        }
    }
}
