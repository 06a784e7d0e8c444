/*
 * Gives the PFRON summary caption to a NotIncludedView; nothing else is added.
 */
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Reports.Pfron
{
    public class PfronRegisterView : NotIncludedView
    {
        public override string ToString() => "Zestawienie PFRON";
    }
}
