/*
 * A shape that requires a center and marks its model as a circle. The check runs after the base
 * constructor has stored the model.
 */
using System;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Models;

namespace Allaren.Sketchbook.Logic.Geometry
{
    public class Elipse : Shape
    {
        public Elipse(ShapeModel model) : base(model)
        {
            if (model.Center == null) throw new Exception("Zdefiniuj środek okręgu!");
            Model.ShapeType = eShapeType.Circle;
        }
    }
}
