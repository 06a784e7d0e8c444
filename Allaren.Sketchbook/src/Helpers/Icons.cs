/*
 * Icon names kept as internal string constants. Each value is spelled exactly like its constant's
 * name, so the name and the text stay aligned only while both are edited together.
 */
namespace Allaren.Sketchbook.Helpers
{
    internal static class Icons
    {

        internal const string HandPointer = "HandPointer";
        internal const string DrawSquare = "DrawSquare";
        internal const string DrawCircle = "DrawCircle";
        internal const string Minus = "Minus";
        internal const string Comment = "Comment";
        internal const string LayerPlus = "LayerPlus";
        internal const string LayerMinus = "LayerMinus";
        internal const string Check = "Check";
    }
}
