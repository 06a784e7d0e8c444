/*
 * Name is read with the unit prefix added when it is non-empty and does not already start with
 * that prefix. The prefix Fin turns Sales into FinSales, and FinSales stays as it is.
 */
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public class PrefixInfoModel : InfoModel
    {
        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(base.Name))
                {
                    var prefix = GetUnitPrefix();
                    if (!string.IsNullOrEmpty(prefix) && !base.Name.StartsWith(prefix))
                        return prefix + base.Name;
                }

                return base.Name;
            }
            set => base.Name = value;
        }

    }
}
