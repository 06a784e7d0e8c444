namespace FenraNix.Drawing
{
    /// <summary>
    /// Integer point of a bitmap, used by the paint filters.
    /// </summary>
    public struct Vector
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Vector(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
