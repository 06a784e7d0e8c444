/*
 * Represents one input order whose quantity later output orders can adjust while the original
 * quantity stays available. The setter stores a base quantity, and UwzglednijOutOrder builds up a
 * signed delta. Ilosc reports base plus delta, and Waga and Objetosc multiply that by the per-unit
 * values. Every instance takes its OrderID from a static counter shared by all orders.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
    public class MainOrder : IMainOrder, IInputOrderInternal {
        public MainOrder(AllarenObjectID vObjID, AllarenObjectID vOrderID) {
            OrderID = OrderIDGenerator();
            IDOrderDocSrc = vObjID;
            AllarenOrderID = vOrderID;
        }

        public AllarenObjectID AllarenOrderID { get; }

        public AllarenObjectID IDTowMag { get; set; }

        /// <summary>
        /// Subtracts quantity times direction: kierunek 1 with m.Ilosc 4 lowers Ilosc by 4, and
        /// kierunek -1 gives it back.
        /// </summary>
        void IInputOrderInternal.UwzglednijOutOrder(IOrderMiary m, int kierunek) {
            _iloscdelta -= (m.Ilosc * kierunek);
        }

        decimal IInputOrderInternal.IloscOrg {
            get {
                return _ilosc;
            }
        }

        /// <summary>
        /// Unikalny identyfikator
        /// </summary>
        public int OrderID { get; }

        public AllarenObjectID IDTowaru { get; set; }

        public PartiaObjectID IDPartiiPZ { get; set; }

        public AllarenObjectID IDMiejscaSrc { get; set; }

        /// <summary>
        /// Setting replaces only the base, so an existing delta of -4 stays and setting 10 reads
        /// back 6.
        /// </summary>
        public decimal Ilosc {
            get {
                return _ilosc + _iloscdelta;
            }
            set {
                _ilosc = value;
            }
        }

        public AllarenObjectID IDOrderDocSrc { get; }

        public decimal WagaBazowa { get; set; }

        public decimal ObjetoscBazowa { get; set; }

        public decimal Waga => Ilosc * WagaBazowa;

        public decimal Objetosc => Ilosc * ObjetoscBazowa;

        static int _orderIDGenerator = 0;
        static internal int OrderIDGenerator() {
            return ++_orderIDGenerator;
        }

        private decimal _ilosc;
        private decimal _iloscdelta;
    }
}
