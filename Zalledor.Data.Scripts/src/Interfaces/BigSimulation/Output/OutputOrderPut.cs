/*
 * Exposes an output order built from an operation in progress, forwarding every member to one
 * OrderHelper. It implements only the put side and has no IDMiejscaSrc. Its destination comes from
 * the operation itself.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output.Helper;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku;
using Zalledor.Data.Scripts.ResourcesClasses;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output
{
    public class OutputOrderPut : IOutputOrder, IOutputOrderPut, IOutputOrderInternal
    {
        private readonly OrderHelper _oHelper;

        /// <summary>
        /// No destination is stored here, so the helper takes IDMiejscaDst, product, batch, weights
        /// and the quantity bound from the operation.
        /// </summary>
        public OutputOrderPut(IOperacjaWToku ot)
        {
            _oHelper = new OrderHelper(ot);
        }

        public IInputOrder SrcInputOrder => _oHelper.SrcInputOrder;

        public AllarenObjectID IDTowaru => _oHelper.IDTowaru;

        public PartiaObjectID IDPartiiPZ => _oHelper.IDPartiiPZ;

        /// <summary>
        /// The setter accepts a positive amount no larger than the operation's quantity, and only
        /// before the order is locked, which OutputOrders.Add does.
        /// </summary>
        public decimal Ilosc
        {
            get => _oHelper.Ilosc;
            set => _oHelper.Ilosc = value;
        }

        public string Opis
        {
            get => _oHelper.Opis ?? string.Empty;
            set => _oHelper.Opis = value;
        }

        public decimal Waga => _oHelper.Waga;

        public decimal Objetosc => _oHelper.Objetosc;

        public bool IsLocked => _oHelper.IsLocked;
        public void Lock() => _oHelper.Lock();

        public decimal WagaBazowa => _oHelper.WagaBazowa;

        public decimal ObjetoscBazowa => _oHelper.ObjetoscBazowa;

        public int OrderID => _oHelper.OrderID;

        void IOutputOrderInternal.UnLock()
        {
            _oHelper.UnLock();
        }


        void IOutputOrderInternal.UwzglednijOnInputOrder(int kierunek)
        {
            _oHelper.UwzglednijOnInputOrder(kierunek);
        }

        /// <summary>
        /// Throws NullReferenceException when the operation reports no destination location.
        /// Otherwise it returns the operation's destination.
        /// </summary>
        public AllarenObjectID IDMiejscaDst
        {
            get
            {
                if (!_oHelper.IDMiejscaDst.HasValue)
                    throw new System.NullReferenceException(Names.OutputOrderPut_IDMiejscaDst_Nie_podano_miejsca_docelowego);

                if (_oHelper.IDMiejscaDst.HasValue)
                    return _oHelper.IDMiejscaDst ?? new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);

                return new AllarenObjectID(Zalledor.Internal.Enums.eDataType.field, -200);
            }
        }
    }
}
