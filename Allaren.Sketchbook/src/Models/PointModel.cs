namespace Allaren.Sketchbook.Models
{
    /// <summary>
    /// A point of a shape, in the workspace's scaled units.
    /// </summary>
    public class PointModel
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointModel()
        {
        }

        public PointModel(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
