/*
 * Holds the shared state of one output order built from a single source: a main order, a WM order,
 * a location's stock details or an operation in progress. Each accessor checks the sources in a
 * fixed order (stock details, then the operation, then the main order) and reads from the first
 * one present. The quantity can be narrowed below the amount taken at construction until Lock is
 * called. UwzglednijOnInputOrder passes this order, with a direction, back to the source input
 * order.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku;
using Zalledor.Data.Scripts.ResourcesClasses;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output.Helper
{
    internal class OrderHelper : IOrderMiary, IOrder
    {
        private readonly int _id;
        private readonly AllarenObjectID? _IDMiejscaDst;
        /// <summary>
        /// Quantity set through the Ilosc setter. It stays null until then, and while it is null
        /// the getter falls back to _iloscInputOrder.
        /// </summary>
        private decimal? _ilosc;
        /// <summary>
        /// Quantity of the source, read at construction. It is the upper bound the setter checks
        /// against.
        /// </summary>
        private readonly decimal? _iloscInputOrder;
        private bool _locked;

        private readonly IMainOrder _mainOrder;
        private readonly IOperacjaWToku _operacjaWToku;
        private readonly IStanMiejscaDetails _stanMiejsca;
        private IWMOrder _wmOrder;

        public OrderHelper(IMainOrder mainOrder)
        {
            _mainOrder = mainOrder;
            _id = MainOrder.OrderIDGenerator();
            _iloscInputOrder = mainOrder.Ilosc;
        }

        public OrderHelper(IStanMiejscaDetails stanMiejsca, IMiejsceMagazynowe miejsceDst)
        {
            _stanMiejsca = stanMiejsca;
            _iloscInputOrder = stanMiejsca.Ilosc;
            _id = MainOrder.OrderIDGenerator();
            _IDMiejscaDst = miejsceDst.IDMiejsca;
        }

        public OrderHelper(IWMOrder wmOrder, IMiejsceMagazynowe miejsceDst)
        {
            _wmOrder = wmOrder;
            // The WM order is also stored as the main order, so every accessor that falls through
            // to _mainOrder reads from it.
            _mainOrder = wmOrder;
            _id = MainOrder.OrderIDGenerator();
            _iloscInputOrder = wmOrder.Ilosc;
            _IDMiejscaDst = miejsceDst.IDMiejsca;
        }

        public OrderHelper(IOperacjaWToku operacjaWToku)
        {
            _operacjaWToku = operacjaWToku;
            _iloscInputOrder = operacjaWToku.Ilosc;
            _id = MainOrder.OrderIDGenerator();
        }


        public IInputOrder SrcInputOrder
        {
            get
            {
                // The stock details are returned through an as cast, so this is null when they do
                // not implement IInputOrder.
                if (_stanMiejsca != null)
                    return _stanMiejsca as IInputOrder;
                if (_operacjaWToku != null)
                    return _operacjaWToku;
                return _mainOrder;
            }
        }

        public AllarenObjectID IDTowaru
        {
            get
            {
                if (_stanMiejsca != null)
                    return _stanMiejsca.IDTowaru;
                if (_operacjaWToku != null)
                    return _operacjaWToku.IDTowaru;
                return _mainOrder.IDTowaru;
            }
        }

        public PartiaObjectID IDPartiiPZ
        {
            get
            {
                if (_stanMiejsca != null)
                    return _stanMiejsca.IDPartiiPZ;
                if (_operacjaWToku != null)
                    return _operacjaWToku.IDPartiiPZ;
                return _mainOrder.IDPartiiPZ;
            }
        }

        public AllarenObjectID IDMiejscaSrc
        {
            get
            {
                if (_stanMiejsca != null)
                    return _stanMiejsca.IDMiejsca;
                // For an operation in progress no source location is read, and the fixed ID of
                // type field with value -200 is returned.
                if (_operacjaWToku != null)
                    return new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);
                return _mainOrder.IDMiejscaSrc;
            }
        }
        public AllarenObjectID? IDMiejscaDst
        {
            get
            {
                // A destination stored by a constructor wins. Without one, stock details give the
                // fixed field/-200 ID, an operation gives its own destination, and a main order
                // gives null.
                if (_IDMiejscaDst.HasValue)
                    return _IDMiejscaDst ?? new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);
                if (_stanMiejsca != null)
                    return new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);
                if (_operacjaWToku != null)
                    return _operacjaWToku.IDMiejscaDst;
                return null;
            }
        }

        public string Opis { get; set; }

        public bool IsLocked => _locked;

        public int OrderID => _id;

        public decimal Ilosc
        {
            get
            {
                // Returns the set quantity, or else the one taken at construction. The operation
                // and main order branches are reached only when that was null.
                if (_ilosc.HasValue)
                    return _ilosc ?? 0;
                if (_iloscInputOrder.HasValue)
                    return _iloscInputOrder ?? 0;
                if (_operacjaWToku != null)
                    return _operacjaWToku.Ilosc;
                return _mainOrder.Ilosc;
            }
            set
            {
                if (_locked)
                    throw new BigSimulationException(Names.OrderHelper_Ilosc_Rozkaz_jest_juz_zablokowany_do_edycji);
                if (value <= 0)
                    throw new BigSimulationException(Names.OrderHelper_Ilosc_Ilosc_na_rozkazie_musi_byc_wieksza_od_0_);
                // The set value is cleared briefly so the getter returns the construction-time
                // bound rather than the current value. With bound 10, setting 4 stores 4, and a
                // later 8 still passes because 8 is checked against 10. Setting 12 throws and
                // restores the previous value.
                decimal? tmp = _ilosc;
                _ilosc = null;
                decimal max = Ilosc;
                if (value > max)
                {
                    _ilosc = tmp;
                    throw new BigSimulationException(Names.OrderHelper_Ilosc_Zadana_ilosc_na_rozkazie_przekracza_ilosc_maksymalna);
                }
                _ilosc = value;
            }
        }

        /// <summary>
        /// For example, quantity 4 with a base weight of 2.5 gives 10. Objetosc works the same way
        /// with the base volume.
        /// </summary>
        public decimal Waga => Ilosc * WagaBazowa;

        public decimal Objetosc => Ilosc * ObjetoscBazowa;

        public decimal WagaBazowa
        {
            get
            {
                if (_stanMiejsca != null)
                    return _stanMiejsca.WagaBazowa;
                if (_operacjaWToku != null)
                    return _operacjaWToku.WagaBazowa;
                if (_mainOrder != null)
                    return _mainOrder.WagaBazowa;
                return 0;
            }
        }
        public decimal ObjetoscBazowa
        {
            get
            {
                if (_stanMiejsca != null)
                    return _stanMiejsca.ObjetoscBazowa;
                if (_operacjaWToku != null)
                    return _operacjaWToku.ObjetoscBazowa;
                if (_mainOrder != null)
                    return _mainOrder.ObjetoscBazowa;
                return 0;
            }
        }

        /// <summary>
        /// Lock and UnLock must alternate: locking twice or unlocking an unlocked order throws.
        /// While the order is locked, the Ilosc setter throws.
        /// </summary>
        public void Lock()
        {
            if (_locked)
                throw new BigSimulationException(Names.OrderHelper_Lock_Nie_mozna_dwa_razy_zablokowac_rekordu_do_edycji);
            _locked = true;
        }
        public void UnLock()
        {
            if (!_locked)
                throw new BigSimulationException(Names.OrderHelper_UnLock_Nie_mozna_odblokowac_niezablokowanego_rekordu);
            _locked = false;
        }
        /// <summary>
        /// Only source orders implementing IInputOrderInternal are told about this order, and
        /// others are skipped silently. OutputOrders passes 1 on Add and -1 on Remove.
        /// </summary>
        public void UwzglednijOnInputOrder(int kierunek)
        {
            if (SrcInputOrder is IInputOrderInternal inputOrderInt)
            {
                inputOrderInt.UwzglednijOutOrder(this, kierunek);
            }
        }
    }
}
