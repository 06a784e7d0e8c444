/*
 * Supplies per-batch stock records for storage places, loading them through abstract subclass
 * queries and keeping one shared object for each logical record. A loaded list is stored on the
 * place itself the first time. Records seen before are swapped for the object already held by
 * their place or by this provider's cache. Every path looks places up through SimCTX, so it must
 * be set before use.
 */
using System.Collections.Generic;
using System.Linq;

using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca {
#pragma warning disable CS0436 // Type conflicts with imported type
    public abstract class StanMiejscaProvider : IStanMiejscaProvider {
        /// <summary>
        /// Records this provider has already handed out, used to replace equal-looking rows from
        /// later queries.
        /// </summary>
        StanMiejscaDetailsList _stanyMiejscaCached;

        public StanMiejscaDetailsList GetDetailsForMiejsce(IMiejsceMagazynoweSimple mm) {
            if (mm == null)
                throw new BigSimulationException("Nie podano obiektu IMiejsceMagazynoweSimple do funkcji GetDetailsForMiejsce!");

            return GetDetailsForMiejsceWithSaveToCache((int)mm.IDMiejsca);
        }

        public StanMiejscaDetailsList GetDetailsForMiejsce(int IDMiejscaMagazynowego) {
            return GetDetailsForMiejsceWithSaveToCache(IDMiejscaMagazynowego);
        }

        /// <summary>
        /// Lookups by batch go through the same matching, so shared records are reused.
        /// </summary>
        public StanMiejscaDetailsList GetDetailsForPartia(int IDPartiiPZ) {
            var l = GetDetailsForPartiaProtected(IDPartiiPZ);
            return SynchronizeWithReaded(l);
        }

        /// <summary>
        /// Places with details already read skip the query; the rest are loaded together, grouped
        /// by place and stored on places still unread.
        /// </summary>
        public StanMiejscaDetailsList GetDetailsForMiejsca(IEnumerable<IMiejsceMagazynowe> enumerator) {
            var missingmiejsca = enumerator.Where(x => !x.StanMiejscaDetailsReaded).ToList();
            var cachedmiejsca = enumerator.Where(x => x.StanMiejscaDetailsReaded).ToList();
            var l = GetDetailsForMiejscaProtected(missingmiejsca);
            l = SynchronizeWithReaded(l);
            var lByMiejsce = l.GroupBy(x => x.IDMiejsca);

            foreach (var grp in lByMiejsce) {
                int IDMiejsca = (int)grp.Key;
                var m = SimCTX.MagazynView.FindMiejsceByID(IDMiejsca);
                if (m != null && !m.StanMiejscaDetailsReaded) {
                    var nl = new StanMiejscaDetailsList();
                    foreach (var rowofgrp in grp) {
                        nl.Add(rowofgrp);
                    }

                    SaveDetails(m as MiejsceMagazynoweWithCtx, nl);
                }
            }

            foreach (var m in cachedmiejsca) {
                MiejsceMagazynoweWithCtx mm = m as MiejsceMagazynoweWithCtx;
                if (mm != null)
                    l.Append(mm.StanMiejscaDetails);
            }

            return l;
        }

        /// <summary>
        /// Attaches the simulation context to each record as it is added.
        /// </summary>
        protected void AddDetailsToList(StanMiejscaDetailsList list, StanMiejscaDetails details) {
            details._simCtx = SimCTX;
            list.Add(details);
        }

        /// <summary>
        /// Each row whose place is in the view is replaced by a matching object already held, first
        /// from the place's own details when allowed, then from this cache. Unmatched rows join the
        /// cache only when tryFromMiejsceCache is true. Replacements are appended, so matched rows
        /// move to the end, and the loop runs over a copy because l changes.
        /// </summary>
        protected StanMiejscaDetailsList SynchronizeWithReaded(StanMiejscaDetailsList l, bool tryFromMiejsceCache = true) {
            if (_stanyMiejscaCached == null)
                _stanyMiejscaCached = new StanMiejscaDetailsList();

            foreach (var m in l.ToList()) {
                var mm = SimCTX.MagazynView.FindMiejsceByID((int)m.IDMiejsca) as MiejsceMagazynoweWithCtx;
                if (mm != null) {
                    if (tryFromMiejsceCache && mm.StanMiejscaDetailsObjectReaded) {
                        var mmdet = mm.StanMiejscaDetails.FindDetailLikeThisOne(m);
                        if (mmdet != null) {
                            l.Add(mmdet);
                            l.Remove(m as StanMiejscaDetails);
                            continue;
                        }
                    }

                    var sychdet = _stanyMiejscaCached.FindDetailLikeThisOne(m);
                    if (sychdet != null) {
                        l.Add(sychdet);
                        l.Remove(m as StanMiejscaDetails);
                    } else {
                        if (tryFromMiejsceCache)
                            _stanyMiejscaCached.Add(m);
                    }
                }
            }

            return l;
        }

        /// <summary>
        /// With allowFromCache, rows are matched only against the provider cache and never added to
        /// it.
        /// </summary>
        internal StanMiejscaDetailsList GetDetailsForMiejsceInternal(int IDMiejscaMagazynowego, bool allowFromCache) {
            var d = GetDetailsForMiejsceProtected(IDMiejscaMagazynowego);
            if (allowFromCache)
                d = SynchronizeWithReaded(d, false);

            return d;
        }

        /// <summary>
        /// A place that has already read its details returns them without a query; otherwise the
        /// loaded list is stored on the place.
        /// </summary>
        StanMiejscaDetailsList GetDetailsForMiejsceWithSaveToCache(int IDMiejsca) {
            var miejsce = SimCTX.MagazynView.FindMiejsceByID(IDMiejsca);
            if (miejsce != null && miejsce.StanMiejscaDetailsReaded)
                return miejsce.StanMiejscaDetails;

            var details = GetDetailsForMiejsceInternal(IDMiejsca, true);
            var mctx = miejsce as MiejsceMagazynoweWithCtx;
            SaveDetails(mctx, details);
            return details;
        }

        void SaveDetails(MiejsceMagazynoweWithCtx mctx, StanMiejscaDetailsList l) {
            // Only the first list reaches a place, and places of other types keep nothing.
            if (mctx != null && !mctx.StanMiejscaDetailsReaded)
                mctx.StanMiejscaDetails = l;
        }

        internal StanMiejscaDetails GetEmptyDetailsRecord(int IDMiejscaFor) {
            return GetEmptyDetailsRecordProtected(IDMiejscaFor);
        }

        protected abstract StanMiejscaDetailsList GetDetailsForMiejscaProtected(IEnumerable<IMiejsceMagazynoweSimple> enumerator);
        protected abstract StanMiejscaDetailsList GetDetailsForMiejsceProtected(int IDMiejscaMagazynowego);
        protected abstract StanMiejscaDetailsList GetDetailsForPartiaProtected(int IDPartiiPZ);
        protected abstract StanMiejscaDetails GetEmptyDetailsRecordProtected(int IDMiejscaFor);

        internal Priv.SimulationContext SimCTX { get; set; }
    }
#pragma warning restore CS0436 // Type conflicts with imported type
}
