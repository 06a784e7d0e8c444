/*
 * Caches one view per warehouse in a static dictionary shared by every instance and subclass, with
 * access guarded by locking on that dictionary. A cached view is refreshed through
 * ReadInvalidItems before it is returned. A new view is built by the subclass and stored only when
 * it is not null, so a failed build is retried on the next call.
 */
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB {
#pragma warning disable CS0436 // Type conflicts with imported type
    public abstract class MagazynViews {
        static readonly Dictionary<int, MagazynView> _magazynViews;

        static MagazynViews() {
            _magazynViews = new Dictionary<int, MagazynView>();
        }

        /// <summary>
        /// Pobiera widoki magazynu
        /// </summary>
        public MagazynView GetViewForMagazyn(int idMagazynu) {
            lock (_magazynViews) {
                MagazynView magview;
                if (_magazynViews.TryGetValue(idMagazynu, out magview)) {
                    ReadInvalidItems(ref magview);
                    return magview;
                }

                magview = CreateViewForMagazyn(idMagazynu);
                if (magview == null)
                    return null;

                _magazynViews.Add(idMagazynu, magview);

                return magview;
            }
        }

        protected abstract MagazynView CreateViewForMagazyn(int idMagazynu);

        protected abstract void ReadInvalidItems(ref MagazynView forView);

        protected void MarkMiejsceMagazynoweInvalid(int idMiejscaMagazynowego) {
            lock (_magazynViews) {
                foreach (var magazynview in _magazynViews) {
                    // Stops at the first view that holds the place, so only one view is marked.
                    if (magazynview.Value.MarkMiejsceMagazynoweInvalid(idMiejscaMagazynowego))
                        return;
                }
            }
        }

    }
#pragma warning restore CS0436 // Type conflicts with imported type
}
