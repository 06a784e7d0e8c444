using System.Collections.Generic;
using Allaren.Sketchbook.Enums;

namespace Allaren.Sketchbook.Models
{
    /// <summary>
    /// A rectangle uses Vertices in order around the rectangle; a circle uses Center and Radius.
    /// </summary>
    public class ShapeModel
    {
        public eShapeType ShapeType { get; set; }

        /// <summary>
        /// wyrażone w pikselach
        /// </summary>
        public List<PointModel> Vertices { get; set; }

        public PointModel Center { get; set; }

        public double Radius { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        /// <summary>
        /// Passed to the canvas unchanged, with no unit conversion.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// przykład rgba(0,255,0,1)
        /// </summary>
        public string OutlineColorRgba { get; set; }

        /// <summary>
        /// przykład rgba(0,255,0,0.4) (ostatni parametr przezroczystość)
        /// </summary>
        public string FillColorRgba { get; set; }
    }
}
