/*
 * On apply, stores the expression content built by the model's ValueConditionVM into ConditionDEC,
 * so the model keeps the edited condition.
 */
namespace ProdukcjaNaliczanieKoszykowPlugin.BasketItems.KkwMachinePeopleCost
{
    public class KkwMachinePeopleCostController: Zalledor.UI.Controllers.AllarenController<KkwMachinePeopleCostVM>
    {
        protected override void OnApply(KkwMachinePeopleCostVM model)
        {
            model.ConditionDEC = model.ValueConditionVM.GetExpressionContent();
        }
    }
}
