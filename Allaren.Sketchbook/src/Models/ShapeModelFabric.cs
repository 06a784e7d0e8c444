/*
 * Holds a shape in a flat form, with a type name and the center and vertices as number arrays. It
 * converts this into a plain ShapeModel whose coordinates are multiplied by given scale factors.
 */
using System;
using System.Collections.Generic;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Helpers;

namespace Allaren.Sketchbook.Models
{
    public class ShapeModelFabric : ShapeModel
    {
        public string Id { get; set; }
        public string LayerId { get; set; }
        public string ShapeTypeName { get; set; }

        public double[] CenterCoords { get; set; } = Array.Empty<double>();

        public double[][] VerticesCoords { get; set; } = Array.Empty<double[]>();

        /// <summary>
        /// Names other than "rect" and "circle" give null, which GetBase treats as Rectangle. A
        /// null name throws.
        /// </summary>
        private eShapeType? GetShapeType(string name)
        {
            eShapeType? result = null;

            if (name.Equals("rect")) result = eShapeType.Rectangle;
            else if (name.Equals("circle")) result = eShapeType.Circle;

            return result;
        }

        /// <summary>
        /// Results are first written into this object's own inherited properties and then copied by
        /// name into a new ShapeModel, so calling it twice scales Radius twice. For example, a
        /// factor of 0.002 turns center [250,100] into (0.5,0.2). The default empty CenterCoords
        /// makes the indexing throw.
        /// </summary>
        public ShapeModel GetBase(double scalefactorX, double scaleFactorY)
        {
            var shapeType = GetShapeType(this.ShapeTypeName);
            ShapeType = shapeType == null ? eShapeType.Rectangle : (eShapeType)shapeType;

            Center = new PointModel(this.CenterCoords[0] * scalefactorX, this.CenterCoords[1] * scaleFactorY);

            Vertices = new List<PointModel>();
            foreach (var ar in this.VerticesCoords)
            {
                Vertices.Add(new PointModel(ar[0] * scalefactorX, ar[1] * scaleFactorY));
            }

            // Radius uses only the X factor, so a circle stays round even when the X and Y factors
            // differ.
            if (ShapeType == eShapeType.Circle) Radius *= scalefactorX;

            var ret = new ShapeModel();
            PropertiesHelper.MapPropertiesToBase<ShapeModel, ShapeModelFabric>(ref ret, this);

            return ret;
        }
    }
}
