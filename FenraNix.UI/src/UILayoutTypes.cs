namespace FenraNix.UI
{
    public enum UIAlignment
    {
        Start,
        Center,
        End
    }

    public enum UILayoutAlignment
    {
        Start,
        Center,
        End,
        StartAndEnd
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }

    /// <summary>
    /// How a row or column of a layout takes its size.
    /// </summary>
    public enum SizeMode
    {
        Default,
        Auto,
        AutoSize,
        AutoFill,
        Fill,
        FillParent,
        Fit,
        Expand,
        Stretch,
        Absolute,
        AbsoluteMax,
        Absolute100
    }

    /// <summary>
    /// Sizes of the four sides, in the order left, top, right, bottom.
    /// </summary>
    public readonly struct Thickness
    {
        public static readonly Thickness Empty = default;

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
