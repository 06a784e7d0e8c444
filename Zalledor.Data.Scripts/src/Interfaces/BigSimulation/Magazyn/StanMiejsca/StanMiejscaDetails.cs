/*
 * Stock entries for a location, each holding location, product, batch, a base quantity plus a
 * simulation change, and per-unit weight and volume from which the totals are computed. AddIlosc
 * accumulates the change and ResetUwzglednienia drops it again, leaving the base quantity.
 * StanMiejscaDetailsList is a plain list of entries with lookup by location and batch; the
 * extension method builds one from any sequence of entries.
 */
using System.Collections.Generic;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.InputOutput;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.CTX;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.DB;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Output;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Magazyn.StanMiejsca
{
    public abstract class StanMiejscaDetails : IStanMiejscaDetails, IOrder, IOrderMiary
    {
        protected AllarenObjectID _idMiejsca;
        protected PartiaObjectID _idPartiiPZ;
        protected AllarenObjectID _idTowaru;
        protected decimal _ilosc;
        protected decimal _iloscdelta;
        protected IMiejsceMagazynowe _miejsceMagazynowe;
        protected decimal _objetoscBaza;
        internal SimulationContext _simCtx;
        protected decimal _wagaBaza;

        public StanMiejscaDetails()
        {
            // Each entry takes a new order ID from the shared generator when it is constructed.
            OrderID = Input.MainOrder.OrderIDGenerator();
        }

        /// <summary>
        /// Resolved lazily through the simulation's warehouse view. If the view returns null, for
        /// example for an out-of-context location, nothing is cached and the lookup repeats on the
        /// next access.
        /// </summary>
        public IMiejsceMagazynowe MiejsceMagazynowe
        {
            get
            {
                if (_miejsceMagazynowe != null)
                {
                    return _miejsceMagazynowe;
                }
                _miejsceMagazynowe = _simCtx.MagazynView.FindMiejsceByID((int)IDMiejsca);
                return _miejsceMagazynowe;
            }
        }

        /// <summary>
        /// implementacja IStanMiejscaDetails;
        /// track miejsce na którym znajduje się IDPartii.
        /// </summary>
        public AllarenObjectID IDMiejsca
        {
            get
            {
                return _idMiejsca;
            }
        }

        public AllarenObjectID IDTowaru
        {
            get { return _idTowaru; }
        }

        public PartiaObjectID IDPartiiPZ
        {
            get { return _idPartiiPZ; }
        }

        /// <summary>
        /// Ilosc.
        /// </summary>
        public decimal Ilosc
        {
            // Base quantity plus the simulation change, e.g. 8 plus -2 gives 6.
            get
            {
                return _ilosc + _iloscdelta;
            }
        }

        /// <summary>
        /// Waga.
        /// </summary>
        public decimal Waga
        {
            get
            {
                // Quantity times per-unit weight, e.g. 6 × 1.5 gives 9; volume works the same way.
                return Ilosc * _wagaBaza;
            }
        }

        /// <summary>
        /// Objetosc.
        /// </summary>
        public decimal Objetosc
        {
            get
            {
                return Ilosc * _objetoscBaza;
            }
        }

        /// <summary>
        /// Waga bazowa.
        /// </summary>
        public decimal WagaBazowa
        {
            get { return _wagaBaza; }
        }

        /// <summary>
        /// Objetosc bazowa.
        /// </summary>
        public decimal ObjetoscBazowa
        {
            get { return _objetoscBaza; }
        }

        public int OrderID { get; }

        internal void AddIlosc(decimal iloscToAdd)
        {
            // Changes accumulate across calls until ResetUwzglednienia clears them.
            _iloscdelta += iloscToAdd;
        }

        /// <summary>
        /// Copies product and batch and derives per-unit values from the order's totals; location
        /// and quantity are left as they were.
        /// </summary>
        internal void InitFromOrder(IOutputOrder o)
        {
            _idTowaru = o.IDTowaru;
            _idPartiiPZ = o.IDPartiiPZ;

            // E.g. weight 12 and quantity 4 give 3 per unit. A zero order quantity makes this
            // decimal division throw a DivideByZeroException.
            _wagaBaza = o.Waga / o.Ilosc;
            _objetoscBaza = o.Objetosc / o.Ilosc;
        }

        internal void ResetUwzglednienia()
        {
            // The base quantity stays, so Ilosc returns to its stored value.
            _iloscdelta = 0;
        }
    }

    public class StanMiejscaDetailsList : IEnumerable<IStanMiejscaDetails>
    {
        private readonly List<IStanMiejscaDetails> _list = new List<IStanMiejscaDetails>();

        public IEnumerator<IStanMiejscaDetails> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        internal void Add(IStanMiejscaDetails det)
        {
            _list.Add(det);
        }

        internal void Append(StanMiejscaDetailsList det)
        {
            _list.AddRange(det);
        }

        internal IStanMiejscaDetails FindDetailLikeThisOne(IStanMiejscaDetails otherObject)
        {
            // Matches on location and batch only, not on product, and returns the first match or
            // null.
            return _list.Find(a => a.IDMiejsca == otherObject.IDMiejsca && a.IDPartiiPZ == otherObject.IDPartiiPZ);
        }

        internal void Remove(StanMiejscaDetails smd)
        {
            // Removes by reference, so only the same object is removed.
            _list.Remove(smd);
        }

        /// <summary>
        /// Every item is expected to derive from StanMiejscaDetails, since the result of the cast
        /// is used directly.
        /// </summary>
        internal void ResetUwzglednienia()
        {
            foreach (var item in _list)
            {
                (item as StanMiejscaDetails).ResetUwzglednienia();
            }
        }
    }

    public static class StanMiejscaDetailsListExtensions
    {
        /// <summary>
        /// Copies the references into a new list; the entries themselves are shared, not cloned.
        /// </summary>
        public static StanMiejscaDetailsList ToStanMiejscaDetailsList(this IEnumerable<IStanMiejscaDetails> dets)
        {
            var ret = new StanMiejscaDetailsList();
            foreach (var item in dets)
            {
                ret.Add(item);
            }
            return ret;
        }
    }
}
