/*
 * Tests the warehouse simulation script base: a calculator turning input orders into moves, the
 * data-prepare step that feeds it orders, the empty location and move order IDs. The nested
 * subclasses build minimal locations, a warehouse view and a stock provider by setting their
 * protected members. The members that the host normally supplies are set through reflection before
 * the data-prepare step's ProcessIt and the calculation run. The assertions then trace how each
 * move changes the order's quantity, the locations' weights and their stock records, and how
 * removing a move gives them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalledor.Data.Scripts.Interfaces.BigSimulation;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.DataPrepareProcess;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Scripts.Tests
{
    public class BigSimulationTests
    {
        /// <summary>
        /// Every location ID uses the same data type, so Id(n) and FindMiejsceByID(n) refer to the
        /// same location.
        /// </summary>
        private static AllarenObjectID Id(int id) => new AllarenObjectID(eDataType.MIEJADRMAGAZYNOWY0, id);

        private class Miejsce : MiejsceMagazynowe
        {
            /// <summary>
            /// The protected backing fields are set directly; the location number is "M" followed
            /// by the ID.
            /// </summary>
            public Miejsce(int id, decimal maxWaga, decimal sumaWagi = 0, decimal sumaIlosci = 0)
            {
                (_id, _pelnyNumer, _maxWaga, _sumaWagi, _sumaIlosci) = (Id(id), "M" + id, maxWaga, sumaWagi, sumaIlosci);
            }

            protected override void MarkInvalidProtected() { }
        }

        private class Widok : MagazynView
        {
            /// <summary>
            /// Each location passed in is registered with the view, and only those locations exist
            /// in it.
            /// </summary>
            public Widok(params MiejsceMagazynowe[] miejsca) : base(1)
            {
                foreach (var m in miejsca)
                    registerMiejsceMagazynowe(m);
            }
        }

        private class Stan : StanMiejscaDetails
        {
            public Stan(int idMiejsca) => _idMiejsca = Id(idMiejsca);
        }

        private class Stany : StanMiejscaProvider
        {
            /// <summary>
            /// Every query returns an empty list, so locations start with no stock records.
            /// </summary>
            protected override StanMiejscaDetailsList GetDetailsForMiejscaProtected(IEnumerable<IMiejsceMagazynoweSimple> enumerator) => new StanMiejscaDetailsList();
            protected override StanMiejscaDetailsList GetDetailsForMiejsceProtected(int id) => new StanMiejscaDetailsList();
            protected override StanMiejscaDetailsList GetDetailsForPartiaProtected(int id) => new StanMiejscaDetailsList();
            /// <summary>
            /// The empty record for a location is a Stan carrying that location's ID.
            /// </summary>
            protected override StanMiejscaDetails GetEmptyDetailsRecordProtected(int id) => new Stan(id);
        }

        // A calculator script: each order goes to the other locations in turn, as much as their
        // free weight takes.
        private class Rozmieszczenie : BigSimulation
        {
            public override void ExecuteCalculation()
            {
                foreach (var order in InputOrders.MainOrders.OfType<IWMOrder>())
                    foreach (var dst in MagazynView.FindMiejsca(x => x.IDMiejsca != order.IDMiejscaSrc).OrderBy(x => x.NumerMiejsca))
                    {
                        // Free room is counted in whole units of WagaBazowa. For the test's order
                        // of 10 units at weight 2: M2 has 5 free, giving 2; M3 has 100-96=4,
                        // giving 2; M4 has 100 free, giving 50.
                        var wolne = Math.Floor((dst.MaxWaga - dst.SumaWagi) / order.WagaBazowa);
                        // order.Ilosc is read again for each location because adding a move lowers
                        // it, as the test's final quantity of 0 shows; M4 therefore gets
                        // Math.Min(50, 6) = 6.
                        if (order.Ilosc > 0 && wolne > 0)
                            OutputOrders.Add(new OutputOrderMove(order, dst) { Ilosc = Math.Min(wolne, order.Ilosc) });
                    }
            }
        }

        [Fact]
        public void Calculator_TurnsInputOrdersIntoMoves_WithinTheLocationsCapacity()
        {
            // The host injects the view, the stock and the orders (no setters to call).
            var sim = new Rozmieszczenie();
            // No setters exist for these members, so they are written through reflection on
            // BigSimulation.
            typeof(BigSimulation).GetField("_inputOrders", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sim, new InputOrders());
            // Location 1 holds weight 20 and quantity 10, location 2 can take only 5, location 3
            // is nearly full at 96, and location 4 is empty.
            typeof(BigSimulation).GetProperty(nameof(BigSimulation.MagazynView)).SetValue(sim, new MagazynViewWithCtx(new Widok(new Miejsce(1, 100, 20, 10), new Miejsce(2, 5), new Miejsce(3, 100, 96), new Miejsce(4, 100)), null));
            typeof(BigSimulation).GetProperty(nameof(BigSimulation.StanMiejsca)).SetValue(sim, new Stany());

            var doc = new AllarenObjectID(eDataType.dokument, 7);
            var order = new WMOrder(doc, doc, null) { IDMiejscaSrc = Id(1), IDPartiiPZ = new PartiaObjectID(eDataType.dokument, 9, "P"), Ilosc = 10, WagaBazowa = 2 };
            var state = new DataPreprateProcessStateNewOrders();
            state.AddOrder(order);
            // ProcessIt copies the new order into the simulation's input orders.
            state.ProcessIt(sim);

            sim.ExecuteCalculation();

            var moves = sim.OutputOrders.Cast<OutputOrderMove>().ToList();
            Assert.Equal(new[] { 2, 3, 4 }, moves.Select(x => x.IDMiejscaDst.ID));
            // 2 + 2 + 6 uses up the order's 10 units.
            Assert.Equal(new[] { 2m, 2m, 6m }, moves.Select(x => x.Ilosc));
            Assert.Equal(0m, order.Ilosc);
            var view = sim.MagazynView;
            // The source gives up its whole quantity of 10.
            Assert.Equal(0m, view.FindMiejsceByID(1).SumaIlosci);
            // 2 units at weight 2 put 4 on M2.
            Assert.Equal(4m, view.FindMiejsceByID(2).SumaWagi);
            // M4 gets a stock record of 6 units times 2 = 12.
            Assert.Equal(12m, Assert.Single(view.FindMiejsceByID(4).StanMiejscaDetails).Waga);

            // Nothing is left to move; a removed move gives its quantity back.
            Assert.StartsWith("Żądana ilość", Assert.Throws<BigSimulationException>(() => new OutputOrderMove(order, view.FindMiejsceByID(4)) { Ilosc = 1 }).Message);
            // Removing the move returns its 6 units to the order and takes its weight off M4.
            sim.OutputOrders.Remove(moves[2]);
            Assert.Equal(6m, order.Ilosc);
            Assert.Equal(0m, view.FindMiejsceByID(4).SumaWagi);
        }

        [Fact]
        public void DataPrepareStep_CopiesNewOrdersIntoANewSimulation()
        {
            var doc = new AllarenObjectID(eDataType.dokument, 7);
            var order = new WMOrder(doc, doc, null);
            var state = new DataPreprateProcessStateNewOrders();
            state.AddOrder(order);
            var sim = new Rozmieszczenie();
            state.ProcessIt(sim);
            Assert.Same(order, Assert.Single(sim.InputOrders.MainOrders));

            // A step that only removes an order copies nothing.
            state = new DataPreprateProcessStateNewOrders();
            // RemoveOrder alone adds nothing, so the order copied earlier stays the only one.
            state.RemoveOrder(order);
            state.ProcessIt(sim);
            Assert.Single(sim.InputOrders.MainOrders);
        }

        [Fact]
        public void TheEmptyLocation_IsAvailable_AndHasNoBatchMarker()
        {
            var sim = new Rozmieszczenie();
            typeof(BigSimulation).GetProperty(nameof(BigSimulation.MagazynView)).SetValue(sim, new MagazynViewWithCtx(new Widok(new Miejsce(1, 100)), null));

            var zero = sim.MagazynView.MiejsceZerowe;
            // The empty location is numbered "<PUSTE>" and has no batch marker.
            Assert.Equal("<PUSTE>", zero.NumerMiejsca);
            Assert.True(zero.Dostepne);
            Assert.Null(zero.ZnacznikPartii);
        }

        [Fact]
        public void MovesOfAWarehouseOrder_EachGetTheirOwnOrderId()
        {
            var sim = new Rozmieszczenie();
            typeof(BigSimulation).GetProperty(nameof(BigSimulation.MagazynView)).SetValue(sim, new MagazynViewWithCtx(new Widok(new Miejsce(1, 100), new Miejsce(2, 100)), null));
            var doc = new AllarenObjectID(eDataType.dokument, 7);
            var order = new WMOrder(doc, doc, null) { IDMiejscaSrc = Id(1), Ilosc = 10, WagaBazowa = 1 };

            var dst = sim.MagazynView.FindMiejsceByID(2);
            // Two moves of the same order to the same place still get distinct order IDs.
            Assert.NotEqual(new OutputOrderMove(order, dst).OrderID, new OutputOrderMove(order, dst).OrderID);
        }
    }
}
