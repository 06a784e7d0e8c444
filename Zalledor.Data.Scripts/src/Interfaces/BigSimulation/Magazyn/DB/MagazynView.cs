/*
 * Indexes the storage places of one warehouse by ID and by place number; subclasses fill both
 * indexes through registerMiejsceMagazynowe. Lookups by ID or number return null on a miss, and
 * MiejsceZerowe is simply the place with ID 0. MarkMiejsceMagazynoweInvalid lets the shared view
 * registry flag a place by ID across warehouses.
 */
using System;
using System.Collections.Generic;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;
using System.Linq;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB {
#pragma warning disable CS0436 // Type conflicts with imported type
    public abstract class MagazynView : IMagazynViewSimple {

        public MagazynView(int idMagazynu) {
            IDMagazynu = idMagazynu;
            _miejscaMagazynoweByID = new Dictionary<int, MiejsceMagazynowe>();
            _miejscaMagazynoweByNumer = new Dictionary<string, MiejsceMagazynowe>();
        }

        public int IDMagazynu { get; }

        public IMiejsceMagazynoweSimple FindMiejsceByID(int IDMiejsca) {
            return FindMiejsceByIDEx(IDMiejsca);
        }

        public IMiejsceMagazynoweSimple FindMiejsceByNumer(string numerMiejsca) {
            MiejsceMagazynowe m;
            if (_miejscaMagazynoweByNumer.TryGetValue(numerMiejsca, out m)) {
                return m;
            }

            return null;
        }

        public IMiejsceMagazynoweSimple FindMiejsce(Func<IMiejsceMagazynoweSimple, bool> predicate) {
            // Unlike the ID and number lookups, this throws InvalidOperationException when no
            // place matches.
            return _miejscaMagazynoweByID.First(x => predicate(x.Value)).Value;
        }

        public IEnumerable<IMiejsceMagazynoweSimple> FindMiejsca(Func<IMiejsceMagazynoweSimple, bool> predicate) {
            // The filter runs lazily each time the result is enumerated.
            return _miejscaMagazynoweByID.Where(x => predicate(x.Value)).Select(x => x.Value);
        }

        /// <summary>
        /// Miejsce zerowe
        /// </summary>
        public IMiejsceMagazynoweSimple MiejsceZerowe => FindMiejsceByID(0);

        /// <summary>
        /// Dictionary Add throws on a repeated ID or number, so each place must be registered once
        /// and place numbers must be unique.
        /// </summary>
        protected void registerMiejsceMagazynowe(MiejsceMagazynowe mmag) {
            _miejscaMagazynoweByID.Add((int)mmag.IDMiejsca, mmag);
            _miejscaMagazynoweByNumer.Add(mmag.NumerMiejsca, mmag);
        }

        internal MiejsceMagazynowe FindMiejsceByIDEx(int IDMiejsca) {
            MiejsceMagazynowe m;
            if (_miejscaMagazynoweByID.TryGetValue(IDMiejsca, out m))
                return m;

            return null;
        }

        /// <summary>
        /// Returns false when this view lacks the place, letting the caller try other warehouses.
        /// </summary>
        internal bool MarkMiejsceMagazynoweInvalid(int idMiejscaMagazynowego) {
            var miejsceMagazynowe = FindMiejsceByIDEx(idMiejscaMagazynowego);
            if (miejsceMagazynowe == null)
                return false;

            miejsceMagazynowe.MarkInvalid();
            return true;
        }

        readonly Dictionary<string, MiejsceMagazynowe> _miejscaMagazynoweByNumer;
        protected Dictionary<int, MiejsceMagazynowe> _miejscaMagazynoweByID;

        internal SimulationContext _simctx;
    }
#pragma warning restore CS0436 // Type conflicts with imported type
}
