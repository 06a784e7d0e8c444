using System;
using System.Collections.Generic;
using System.IO;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Logic.Geometry;
using Allaren.Sketchbook.Models;

namespace SketchbookExample
{
    /// <summary>
    /// Builds a design-mode workspace over an 800x600 image, adds a layer with a rectangle and a
    /// circle, and saves the workspace JSON (to the path given, or sketch.json).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : "sketch.json";

            var workspace = new Workspace(new WorkspaceModel { Mode = eSketchMode.Design, FileWidth = 800, FileHeight = 600 });
            workspace.ShapeAdded += (s, e) => Console.WriteLine("added " + ((NewShapeEventArgs)e).Shape.Model.Label);

            workspace.AddLayer(new LayerModel { Id = "rooms", Name = "Pomieszczenia" });
            workspace.SetActiveLayer("rooms");

            // Points are in image units divided by the image size, as the canvas saves them.
            var room = new ShapeModel
            {
                Vertices = new List<PointModel> { new PointModel(0.1, 0.1), new PointModel(0.1, 0.4), new PointModel(0.5, 0.4), new PointModel(0.5, 0.1) },
                FillColorRgba = "rgba(0,255,0,0.4)"
            };
            new Rectangle(room).CalculateCenter();
            var lamp = new ShapeModel { Center = new PointModel(0.7, 0.3), Radius = 0.05 };
            new Elipse(lamp);

            var layer = workspace.ActiveLayer;
            layer.AddShape(new ShapeInfoModel { LayerId = "rooms", Label = "Salon", Shape = room });
            layer.AddShape(new ShapeInfoModel { LayerId = "rooms", Label = "Lampa", Shape = lamp });
            layer.GetShape(workspace.ActiveShape.Model.Id).ChangeCommment("Do wymiany");
            workspace.ActiveShape.SetData(new { Power = 60 });

            File.WriteAllText(path, workspace.ToJSON());

            var rooms = new Workspace(File.ReadAllText(path)).GetLayer("rooms");
            Console.WriteLine("layers: " + workspace.Layers.Count + ", version: " + workspace.Version
                + ", loaded " + rooms.Model.Name + ": " + rooms.Shapes.Count + " shapes, active " + rooms.ActiveShape.Model.Label
                + " (" + rooms.ActiveShape.Model.Comment + ")");
            Console.WriteLine("saved " + Path.GetFullPath(path));
            return 0;
        }
    }
}
