/*
 * Tracks one storage place during a simulation: running totals of quantity, weight and volume,
 * plus per-batch stock records once they are loaded. UwzglednijMiare moves the totals, while
 * UwzglednijStanDetails moves stock between batch records. Until the records are assigned through
 * StanDetails, those calls are queued and then replayed in arrival order on assignment. Records
 * that drop to zero are parked in a separate list, so a later putaway of the same batch can revive
 * them instead of creating new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.CTX {
    internal class MiejsceMagazynoweCTX {
        public MiejsceMagazynoweCTX(SimulationContext ctx, int idMiejsca) {
            _id = idMiejsca;
            _ctx = ctx;
        }

        public bool? IsOutOfContext { get; set; }

        /// <summary>
        /// Identyfikator miejsca 
        /// </summary>
        public int IDMiejsca {
            get {
                return _id;
            }
        }

        /// <summary>
        /// Stan miejsca w szczegolach
        /// </summary>
        public StanMiejscaDetailsList StanDetails {
            get {
                return _stanDetails;
            }

            // Details can be set only once; a second assignment throws, and the assignment
            // immediately replays any queued stock changes.
            set {
                if (StanDetails != null)
                    throw new BigSimulationException("Rekord ma juz szczegoly miejsca!");

                _stanDetails = value;
                ApplyDeferredOrders();
            }
        }

        /// <summary>
        /// Suma ilości wszystkich partii na miejscu. Zwiększana wraz z alokowaniem towarów na miejsce. Zmniejszane przy pobraniu z miejsca
        /// </summary>
        public decimal SumaIlosci {
            get {
                return _sumaIlosci;
            }

            set {
                _sumaIlosci = value;
            }
        }

        /// <summary>
        /// Suma wag wszystkich partii na miejscu. Zwiększana wraz z alokowaniem towarów na miejsce. Zmniejszane przy pobraniu z miejsca
        /// </summary>
        public decimal SumaWagi {
            get {
                return _sumaWagi;
            }
            set {
                _sumaWagi = value;
            }
        }

        /// <summary>
        /// Suma objętości wszystkich partii na miejscu. Zwiększana wraz z alokowaniem towarów na miejsce. Zmniejszane przy pobraniu z miejsca
        /// </summary>
        public decimal SumaObjetosci {
            get {
                return _sumaObjetosci;
            }
            set {
                _sumaObjetosci = value;
            }
        }

        /// <summary>
        /// Kinds other than pickup and putaway leave the totals unchanged. The coefficient scales
        /// and signs the change: a pickup of 3 units with coefficient -1 adds 3 back.
        /// </summary>
        internal void UwzglednijMiare(InputOutput.IOrderMiary miara, eMiejsceWplyw wplyw, int wspolczynnik) {
            if (wplyw != eMiejsceWplyw.POBRANIEZMIEJSCA && wplyw != eMiejsceWplyw.ODLOZENIENAMIEJSCE)
                return;

            if (wplyw == eMiejsceWplyw.POBRANIEZMIEJSCA) {
                SumaIlosci -= miara.Ilosc * wspolczynnik;
                SumaWagi -= miara.Waga * wspolczynnik;
                SumaObjetosci -= miara.Objetosc * wspolczynnik;
            } else {
                SumaIlosci += miara.Ilosc * wspolczynnik;
                SumaWagi += miara.Waga * wspolczynnik;
                SumaObjetosci += miara.Objetosc * wspolczynnik;
            }
        }

        /// <summary>
        /// The coefficient only chooses direction here; the whole order quantity is applied
        /// whatever the coefficient's size.
        /// </summary>
        internal void UwzglednijStanDetails(Output.IOutputOrder order, eMiejsceWplyw wplyw, int wspolczynnik) {
            if (_stanDetails != null) {
                decimal ilosciane = order.Ilosc;

                // A negative coefficient undoes an earlier change, so pickup and putaway swap.
                if (wspolczynnik < 0) {
                    if (wplyw == eMiejsceWplyw.ODLOZENIENAMIEJSCE)
                        wplyw = eMiejsceWplyw.POBRANIEZMIEJSCA;
                    else if (wplyw == eMiejsceWplyw.POBRANIEZMIEJSCA)
                        wplyw = eMiejsceWplyw.ODLOZENIENAMIEJSCE;
                }

                var records = _stanDetails.Where(x => x.IDPartiiPZ == order.IDPartiiPZ);
                // Putaways also search the parked zero records of the same batch, so a batch
                // emptied earlier gets its old record back.
                if (_zeroweRekordy != null && wplyw == eMiejsceWplyw.ODLOZENIENAMIEJSCE)
                    records = records.Union(_zeroweRekordy.Where(x=>x.IDPartiiPZ==order.IDPartiiPZ));

                // Iterates over a copy because pickups and revivals move records between the two
                // lists.
                foreach (var item in records.ToList()) {
                    if (ilosciane == 0)
                        break;

                    var record = item as StanMiejscaDetails;
                    if (record == null)
                        throw new BigSimulationException("Blad rzutowania na StanMiejscaDetails");

                    if (wplyw == eMiejsceWplyw.POBRANIEZMIEJSCA) {
                        // Pickup drains records in order: needing 7 from records of 5 and 4 takes
                        // 5, then 2, leaving 2 in the second record.
                        var ilpobrana = Math.Min(ilosciane, record.Ilosc);

                        ilosciane -= ilpobrana;
                        record.AddIlosc(-ilpobrana);
                        // An emptied record leaves the live list but is kept for reuse.
                        if (record.Ilosc == 0) {
                            if (_zeroweRekordy == null)
                                _zeroweRekordy = new StanMiejscaDetailsList();

                            _stanDetails.Remove(record);
                            _zeroweRekordy.Add(record);
                        }
                    } else if (wplyw == eMiejsceWplyw.ODLOZENIENAMIEJSCE) {
                        decimal starailosc = record.Ilosc;
                        // Putaway places the whole quantity into the first matching record and
                        // moves that record back to the live list if it was parked at zero.
                        record.AddIlosc(ilosciane);
                        ilosciane = 0;
                        if (starailosc == 0 && record.Ilosc != 0 && _zeroweRekordy != null && _zeroweRekordy.FirstOrDefault(x => x == record) != null) {
                            _zeroweRekordy.Remove(record);
                            _stanDetails.Add(record);
                        }
                    }
                }

                // Leftover quantity on a pickup means the place held too little of the batch. On a
                // putaway it means no matching record existed, so a fresh one is taken from the
                // context and filled from the order.
                if (ilosciane != 0) {
                    if (wplyw == eMiejsceWplyw.POBRANIEZMIEJSCA) {
                        throw new BigSimulationException("Brak towaru na stanie do sciagniecia z miejsca!");
                    } else {
                        var record = _ctx.StanMiejsca.GetEmptyDetailsRecord(IDMiejsca);
                        record.InitFromOrder(order);
                        record.AddIlosc(ilosciane);
                        _stanDetails.Add(record);
                    }
                }
            } else {
                // Without details, the change is queued as given, with its original kind and
                // coefficient, for ApplyDeferredOrders.
                if (_savedOrders == null)
                    _savedOrders = new List<SavedOrder>();

                _savedOrders.Add(new SavedOrder() {
                    _order = order,
                    _wplyw = wplyw,
                    _wspolczynnik = wspolczynnik
                });
            }
        }

        /// <summary>
        /// Called after details are assigned, so each replayed order takes the applying branch; the
        /// queue is then dropped.
        /// </summary>
        void ApplyDeferredOrders() {
            if (_savedOrders == null)
                return;

            foreach (var so in _savedOrders)
                UwzglednijStanDetails(so._order, so._wplyw, so._wspolczynnik);

            _savedOrders = null;
        }

        class SavedOrder {
            public Output.IOutputOrder _order;
            public eMiejsceWplyw _wplyw;
            public int _wspolczynnik;
        }

        readonly SimulationContext _ctx;
        readonly int _id;
        decimal _sumaIlosci;
        decimal _sumaObjetosci;
        decimal _sumaWagi;
        List<SavedOrder> _savedOrders;
        StanMiejscaDetailsList _stanDetails;
        StanMiejscaDetailsList _zeroweRekordy;
    }
}
