/*
 * Basket item whose amount comes straight from the hourly work value in its KKW head info. Head
 * info is requested with default parameters, and no cost parameters are supplied.
 */
using Zalledor.Data.DT.MRP;
using ProdukcjaNaliczanieKoszykowPlugin.Attributes;
using ProdukcjaNaliczanieKoszykowPlugin.Models;
using FenraNix.UI.Annotations;

namespace ProdukcjaNaliczanieKoszykowPlugin.BasketItems.KkwMachinePeopleCost
{
    [BasketItemVMExport]
    [UIController(typeof(KkwMachinePeopleCostController))]
    public class KkwMachinePeopleCostVM : BasketItemBaseVM
    {
        public override string DefaultName => "Koszt maszyn i ludzi";

        public override decimal CalculateImp()
        {
            // Falls back to 0 when KkwHeadInfo is null.
            return KkwHeadInfo?.WartoscPracNaGodzine ?? 0;
        }

        public override KKWHeadInfoParamsIn PrepareKKWHeadInfoParamsImp()
        {
            return new KKWHeadInfoParamsIn();
        }

        public override KkwCostParams PrepareKkwCostParam()
        {
            return null;
        }
    }
}
