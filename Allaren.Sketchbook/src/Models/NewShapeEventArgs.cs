/*
 * Event data carrying the shape involved in a viewer event.
 */
using System;
using Allaren.Sketchbook.Logic;

namespace Allaren.Sketchbook.Models
{
    public class NewShapeEventArgs : EventArgs
    {
        public ShapeInfo Shape { get; set; }
    }
}
