/*
 * Keeps the list of output orders for one simulation context, and keeps the warehouse view and
 * each order's source input order in step with that list.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Priv;
using System.Collections;
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Output
{
    public class OutputOrders : IEnumerable<IOutputOrder>
    {
        private readonly SimulationContext _simCtx;
        private readonly List<IOutputOrder> _orders = new List<IOutputOrder>();

        internal OutputOrders(SimulationContext simCtx)
        {
            _simCtx = simCtx;
        }

        public IEnumerator<IOutputOrder> GetEnumerator()
        {
            return _orders.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _orders.GetEnumerator();
        }

        public void Add(IOutputOrder o)
        {
            // The order is locked before the zero check, so a zero-quantity order that is not
            // stored still becomes locked. Adding an order that is already locked throws.
            o.Lock();
            if (o.Ilosc == 0)
                return;

            _orders.Add(o);
            _simCtx.MagazynView.UwzglednijOutOrder(o, 1);
            (o as IOutputOrderInternal)?.UwzglednijOnInputOrder(1);
        }
        public void Remove(IOutputOrder o)
        {
            (o as IOutputOrderInternal)?.UnLock();
            _orders.Remove(o);
            _simCtx.MagazynView.UwzglednijOutOrder(o, -1);
            (o as IOutputOrderInternal)?.UwzglednijOnInputOrder(-1);
        }
        internal void RemoveAll()
        {
            // Each Remove shrinks the list by one, so taking the first item until the list is
            // empty clears it.
            while (_orders.Count > 0)
                Remove(_orders[0]);
        }
    }
}
