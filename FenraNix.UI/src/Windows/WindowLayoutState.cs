namespace FenraNix.UI.Windows
{
    /// <summary>
    /// Saved bounds of a window, restored when it opens again.
    /// </summary>
    public class WindowLayoutState
    {
        public bool Maximized { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
