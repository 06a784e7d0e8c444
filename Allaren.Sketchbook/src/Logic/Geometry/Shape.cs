/*
 * Wraps a ShapeModel and keeps its Center at the mean of its vertices, recalculated each time
 * vertices are added.
 */
using System.Linq;
using Allaren.Sketchbook.Models;

namespace Allaren.Sketchbook.Logic.Geometry
{
    public class Shape
    {
        internal ShapeModel Model { get; set; }

        /// <summary>
        /// New vertices are appended after existing ones, and the list is created on first use.
        /// </summary>
        public void AddVerticles(PointModel[] verticles)
        {
            if (this.Model.Vertices == null)
                this.Model.Vertices = new System.Collections.Generic.List<PointModel>();

            this.Model.Vertices.AddRange(verticles);
            CalculateCenter();
        }

        /// <summary>
        /// For example, vertices (0,0), (4,0), (4,2) and (0,2) give a center of (2,1). An empty
        /// list returns early and keeps the previous Center.
        /// </summary>
        public void CalculateCenter()
        {
            if (Model.Vertices?.Count == 0) return;
            var x = Model.Vertices.Average(p => p.X);
            var y = Model.Vertices.Average(p => p.Y);

            Model.Center = new PointModel(x, y);
        }

        public Shape(ShapeModel model)
        {
            Model = model;
        }
    }
}
