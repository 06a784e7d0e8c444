/*
 * Shape kinds; the geometry constructors set Rectangle and Circle.
 */
namespace Allaren.Sketchbook.Enums
{
    public enum eShapeType
    {
        None,
        Rectangle,
        Circle
    }
}
