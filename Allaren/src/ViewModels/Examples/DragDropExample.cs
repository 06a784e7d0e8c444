/*
 * A screen titled Przykłady showing NotIncludedView's notice text.
 */
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Examples
{
    public class DragDropExample : NotIncludedView
    {
        public override string ToString() => "Przykłady";
    }
}
