/*
 * Gives the GUS Z-06 caption to a NotIncludedView; nothing else is added.
 */
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Reports.GUS.Z06
{
    public class GusZ06RegisterView : NotIncludedView
    {
        public override string ToString() => "GUS Z-06";
    }
}
