/*
 * Event data carrying the grid row that a list event concerns.
 */
using System;
using Allaren.Sketchbook.UI;

namespace Allaren.Sketchbook.Models
{
    public class ShapeInfoRowEventArgs : EventArgs
    {
        public ShapeInfoRow Row { get; set; }
    }
}
