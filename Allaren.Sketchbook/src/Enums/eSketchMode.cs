/*
 * Workspace modes; ReadOnly is 0, so it is a new model's default, and shape and layer edits need
 * Design.
 */
namespace Allaren.Sketchbook.Enums
{
    public enum eSketchMode
    {
        ReadOnly = 0,
        Design
    }
}
