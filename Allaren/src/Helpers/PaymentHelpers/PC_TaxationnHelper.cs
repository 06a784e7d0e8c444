/*
 * Defines a string-keyed dictionary with two entries, No (key NO) and Yes (key YES), each built in
 * the constructor and given this helper.
 */
using Zalledor.UI.Attributes;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB;
using Allaren.DB.Entities;
using Allaren.Helpers.Common;
using Allaren.Helpers.PersonelHelpers;

namespace Allaren.Helpers.PaymentHelpers
{
    public class PC_TaxationnHelper : BaseDictHelper<string>
    {
        public DictModel<string> No;
        public DictModel<string> Yes;

        public PC_TaxationnHelper()
        {
            No = new DictModel<string>("NO", "nie", this);
            Yes = new DictModel<string>("YES", "tak", this);
        }
    }
}
