/*
 * A shape whose model must hold exactly four vertices, after which the model is marked as a
 * rectangle.
 */
using System;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Models;

namespace Allaren.Sketchbook.Logic.Geometry
{
    public class Rectangle : Shape
    {
        public Rectangle(ShapeModel model) : base(model)
        {
            if (Model.Vertices.Count != 4) throw new Exception("Nieprawidłowa liczba wierzchołków!");
            Model.ShapeType = eShapeType.Rectangle;
        }
    }
}
