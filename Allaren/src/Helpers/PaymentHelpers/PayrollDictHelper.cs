/*
 * Holds the payroll dictionaries in one shared instance; CalculatorDictHelper appends the
 * component codes to its own analysis types.
 */
using Allaren.Helpers.Common;

namespace Allaren.Helpers.PaymentHelpers
{
    /// <summary>The payroll dictionaries.</summary>
    public class PayrollDictHelper
    {
        public static PayrollDictHelper Instance { get; } = new PayrollDictHelper();

        public PC_ComponentCodeHelper PC_ComponentCode { get; } = new PC_ComponentCodeHelper();
        public PC_TaxationnHelper PC_Taxation { get; } = new PC_TaxationnHelper();
    }

    /// <summary>Codes of payroll components; an analysis of a component is named by its code.</summary>
    public class PC_ComponentCodeHelper : BaseDictHelper<string>
    {
        public DictModel<string> Salary;
        public DictModel<string> Bonus;
        public DictModel<string> Overtime;

        /// <summary>
        /// Each DictModel adds itself to DictList when built, so these three lines set the list
        /// order: WYN_ZAS, PREMIA, NADG.
        /// </summary>
        public PC_ComponentCodeHelper()
        {
            Salary = new DictModel<string>("WYN_ZAS", "Wynagrodzenie zasadnicze", this);
            Bonus = new DictModel<string>("PREMIA", "Premia", this);
            Overtime = new DictModel<string>("NADG", "Dodatek za nadgodziny", this);
        }
    }
}
