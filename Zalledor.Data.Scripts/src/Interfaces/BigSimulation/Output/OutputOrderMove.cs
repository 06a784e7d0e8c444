/*
 * Exposes an output order that has both a source and a destination location, built either from a
 * location's stock details or from a WM order. All members forward to one OrderHelper, which also
 * holds the destination. The class adds only the non-nullable IDMiejscaDst. It implements both the
 * get and put interfaces, so it can be handled as either kind of order.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output.Helper;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.ResourcesClasses;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output
{
    public class OutputOrderMove : IOutputOrder, IOutputOrderGet, IOutputOrderPut, IOutputOrderInternal
    {
        private readonly OrderHelper _oHelper;

        /// <summary>
        /// Source location, product, batch, weights and the quantity bound are read from the stock
        /// details. The destination is the ID of miejsceDst.
        /// </summary>
        public OutputOrderMove(IStanMiejscaDetails stanMiejsca, IMiejsceMagazynowe miejsceDst)
        {
            _oHelper = new OrderHelper(stanMiejsca, miejsceDst);
        }

        /// <summary>
        /// The WM order serves as the helper's main order, so its source location and quantity are
        /// used.
        /// </summary>
        public OutputOrderMove(IWMOrder wmOrder, IMiejsceMagazynowe miejsceDst)
        {
            _oHelper = new OrderHelper(wmOrder, miejsceDst);
        }

        public IInputOrder SrcInputOrder => _oHelper.SrcInputOrder;

        public AllarenObjectID IDTowaru => _oHelper.IDTowaru;

        public PartiaObjectID IDPartiiPZ => _oHelper.IDPartiiPZ;

        public decimal Ilosc
        {
            get => _oHelper.Ilosc;
            set => _oHelper.Ilosc = value;
        }

        public decimal Waga => _oHelper.Waga;

        public decimal Objetosc => _oHelper.Objetosc;

        public string Opis
        {
            get => _oHelper.Opis ?? string.Empty;
            set => _oHelper.Opis = value;
        }

        public bool IsLocked => _oHelper.IsLocked;
        public void Lock() => _oHelper.Lock();

        public decimal WagaBazowa => _oHelper.WagaBazowa;

        public decimal ObjetoscBazowa => _oHelper.ObjetoscBazowa;

        public int OrderID => _oHelper.OrderID;

        public AllarenObjectID IDMiejscaSrc => _oHelper.IDMiejscaSrc;

        void IOutputOrderInternal.UnLock()
        {
            _oHelper.UnLock();
        }

        void IOutputOrderInternal.UwzglednijOnInputOrder(int kierunek)
        {
            _oHelper.UwzglednijOnInputOrder(kierunek);
        }


        /// <summary>
        /// Throws NullReferenceException when the helper reports no destination. Otherwise it
        /// returns the helper's value, which is the destination stored by the constructor when one
        /// was given.
        /// </summary>
        public AllarenObjectID IDMiejscaDst
        {
            get
            {
                if (!_oHelper.IDMiejscaDst.HasValue)
                    throw new System.NullReferenceException(Names.OutputOrderMove_IDMiejscaDst_Nie_podano_miejsca_docelowego);

                if(_oHelper.IDMiejscaDst.HasValue)
                    return _oHelper.IDMiejscaDst ?? new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);

                return new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);
            }
        }
    }
}
