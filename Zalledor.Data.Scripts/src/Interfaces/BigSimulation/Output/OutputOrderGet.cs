/*
 * Exposes an output order created from a main order, forwarding every member to a single
 * OrderHelper. Opis reads as an empty string until it is set. UnLock and UwzglednijOnInputOrder
 * are explicit IOutputOrderInternal members, so they are reached only through that interface, as
 * OutputOrders does when adding or removing orders.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output.Helper;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output
{
    public class OutputOrderGet : IOutputOrder, IOutputOrderGet, IOutputOrderInternal
    {
        private readonly OrderHelper _oHelper;

        public OutputOrderGet(IMainOrder mainOrder)
        {
            _oHelper = new OrderHelper(mainOrder);
        }


        /// <summary>
        /// With only a main order inside the helper, the source input order, product, batch, source
        /// location and quantity bound all come from that main order.
        /// </summary>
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
    }
}
