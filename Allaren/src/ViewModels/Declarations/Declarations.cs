/*
 * Two register screens that show their ToString title followed by NotIncludedView's notice text.
 */
using Allaren.DB.Entities;
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Declarations
{
    public class ZusDocListView : NotIncludedView
    {
        public ZusDocListView(object parent, bool onlyOpen) { }
        public override string ToString() => "Deklaracje ZUS";
    }

    public class PfronDocListView : NotIncludedView
    {
        public PfronDocListView(PfronDoc doc) { }
        public override string ToString() => "Deklaracje PFRON";
    }
}
