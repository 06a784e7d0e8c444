/*
 * Finds the basket item whose default name is "Koszt maszyn i ludzi". It checks that the item's
 * value is the KKW head's WartoscPracNaGodzine, that a null head gives 0, and that applying its
 * controller copies the value condition's code into ConditionDEC.
 */
using System.Linq;
using ProdukcjaNaliczanieKoszykowPlugin.BasketItems.KkwMachinePeopleCost;
using ProdukcjaNaliczanieKoszykowPlugin.Models;
using Xunit;
using Zalledor.Data.DT.MRP;

namespace Zalledor.Plugins.Tests
{
    public class ProdukcjaNaliczanieKoszykowPluginTests
    {
        [Fact]
        public void MachinePeopleCost_IsTheKkwHourlyLabourValue_AndKeepsItsCondition()
        {
            PluginHost.Compose();
            // Single fails if no export, or more than one, has this default name.
            var item = ApplicationComponentManager.GetExports<BasketItemBaseVM>().Select(x => x.CreateInstance()).Single(x => x.DefaultName == "Koszt maszyn i ludzi");

            Assert.Equal(85.5m, item.Calculate(new KKWHeadInfo { WartoscPracNaGodzine = 85.5m }));
            Assert.Equal(0m, item.Calculate(null));

            // The condition is enabled and given code before Apply, which is what the last
            // assertion reads back.
            item.ValueConditionVM.Enable = true;
            item.ValueConditionVM.Code = "return true;";
            new KkwMachinePeopleCostController().Apply((KkwMachinePeopleCostVM)item);
            Assert.Equal("return true;", item.ConditionDEC.Code);
        }
    }
}
