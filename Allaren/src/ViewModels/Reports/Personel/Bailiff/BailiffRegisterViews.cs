/*
 * Two NotIncludedView entries that differ only in the caption their ToString returns.
 */
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Reports.Personel.Bailiff
{
    public class BailiffLoansRegisterView : NotIncludedView
    {
        public override string ToString() => "Pożyczki";
    }

    public class BailiffDeductionsRegisterView : NotIncludedView
    {
        public override string ToString() => "Potrącenia komornicze";
    }
}
