/*
 * A main order that also carries its placement possibilities, passed in at construction and
 * exposed read-only; quantity, weight and ID handling come from the base order.
 */
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input.WM;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Input {
    public class WMOrder : MainOrder, IWMOrder {
        protected WMPossibilities _possibilities;

        public WMOrder(AllarenObjectID vObjID, AllarenObjectID vOrderID, WMPossibilities p)
            : base(vObjID, vOrderID) {
            this._possibilities = p;
        }

        public IWMPossibilities MozliwosciRozmieszczenia {
            get {
                return _possibilities;
            }
        }
    }
}
