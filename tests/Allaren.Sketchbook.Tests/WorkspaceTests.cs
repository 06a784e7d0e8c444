/*
 * Tests the sketch workspace model and the canvas view model. Workspace tests cover layers, the
 * active layer and shape, the Version counter that counts edits, mode changes, and a JSON round
 * trip. ShapeViewerTests attaches a sink that records, in order, every script the view model sends
 * to its web control. Canvas shapes arrive in pixels and are stored as fractions of FileWidth and
 * FileHeight (200 by 100 here). Shapes going back to the canvas are turned into pixels again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Models;
using Allaren.Sketchbook.UI.ViewModels;
using Xunit;

namespace Allaren.Sketchbook.Tests
{
    public class WorkspaceTests
    {
        /// <summary>
        /// Width and height default to 0, which only matters for tests that scale canvas
        /// coordinates.
        /// </summary>
        private static Workspace Design(int width = 0, int height = 0) =>
            new Workspace(new WorkspaceModel { Mode = eSketchMode.Design, FileWidth = width, FileHeight = height });

        /// <summary>
        /// The centre and radius are fractions of the image size, not pixels.
        /// </summary>
        private static ShapeInfoModel Circle(string layerId) =>
            new ShapeInfoModel { LayerId = layerId, Shape = new ShapeModel { ShapeType = eShapeType.Circle, Center = new PointModel(0.5, 0.5), Radius = 0.1 } };

        [Fact]
        public void NewWorkspaceGetsOneActiveDefaultLayer()
        {
            var ws = Design();
            Assert.Single(ws.Layers);
            Assert.Equal("Główna", ws.ActiveLayer.Model.Name);
            Assert.True(ws.ActiveLayer.IsActive);
        }

        [Fact]
        public void LayersAreUniqueAndTheActiveOneStays()
        {
            var ws = Design();
            var main = ws.ActiveLayer.Model.Id;
            ws.AddLayer(new LayerModel { Id = "b", Name = "B" });
            // Assert.Throws requires exactly Exception, both for a duplicate layer id and for
            // removing the active layer.
            Assert.Throws<Exception>(() => ws.AddLayer(new LayerModel { Id = "b" }));
            Assert.Throws<Exception>(() => ws.RemoveLayer(main));

            ws.SetActiveLayer("b");
            // The former main layer can be removed once another layer is active.
            ws.RemoveLayer(main);
            Assert.Equal(new[] { "b" }, ws.Layers.Select(x => x.Model.Id));
        }

        [Fact]
        public void AddedShapeBecomesActiveAndRaisesVersion()
        {
            var ws = Design();
            var shape = Circle(ws.ActiveLayer.Model.Id);
            ws.ActiveLayer.AddShape(shape);
            Assert.Equal(shape.Id, ws.ActiveShape?.Model.Id);
            // Adding the shape makes Version 1. Selecting an unknown id clears the active shape
            // without raising Version, so the removal takes it to 2.
            Assert.Equal(1, ws.Version);

            ws.SetActiveShape("unknown");
            Assert.Null(ws.ActiveShape);

            ws.ActiveLayer.RemoveShape(shape.Id);
            Assert.Empty(ws.ActiveLayer.Shapes);
            Assert.Equal(2, ws.Version);
        }

        [Fact]
        public void ActiveShapeAndLayerStayThroughAnotherLayersShapeAndALoad()
        {
            var ws = Design();
            var shape = Circle(ws.ActiveLayer.Model.Id);
            ws.ActiveLayer.AddShape(shape);
            ws.AddLayer(new LayerModel { Id = "b", Name = "B" });
            ws.GetLayer("b").AddShape(Circle("b"));
            // A shape added to another layer does not take the workspace's active shape.
            Assert.Equal(shape.Id, ws.ActiveShape?.Model.Id);

            ws.SetActiveLayer("b");
            // The active layer is restored when a workspace is built from its own JSON.
            Assert.Equal("b", new Workspace(ws.ToJSON()).ActiveLayer.Model.Id);
        }

        [Fact]
        public void ReadOnlyRejectsEditsButNotComments()
        {
            var ws = Design();
            ws.ActiveLayer.AddShape(Circle(ws.ActiveLayer.Model.Id));
            var modes = 0;
            ws.ModeChanged += (s, e) => modes++;
            ws.ChangeMode(eSketchMode.ReadOnly);
            ws.ChangeMode(eSketchMode.ReadOnly);
            // Changing to the mode already set raises no second ModeChanged event.
            Assert.Equal(1, modes);

            Assert.Throws<Exception>(() => ws.ActiveLayer.AddShape(Circle(ws.ActiveLayer.Model.Id)));
            Assert.Throws<Exception>(() => ws.AddLayer(new LayerModel { Id = "x" }));
            // Comments can still be changed in ReadOnly mode, unlike shapes and layers.
            ws.ActiveShape.ChangeCommment("ok");
            Assert.Equal("ok", ws.ActiveShape.Model.Comment);
        }

        [Fact]
        public void JsonRoundTripKeepsLayersShapesAndData()
        {
            var ws = Design(800, 600);
            var layerId = ws.ActiveLayer.Model.Id;
            ws.ActiveLayer.AddShape(Circle(layerId));
            ws.ActiveShape.ChangeCommment("note");
            ws.ActiveShape.SetData(new Dictionary<string, int> { ["n"] = 7 });

            var loaded = new Workspace(ws.ToJSON());
            var shape = loaded.GetLayer(layerId).ActiveShape;
            Assert.Equal("note", shape.Model.Comment);
            Assert.Equal(7, shape.GetData<Dictionary<string, int>>()["n"]);
            Assert.Equal(eShapeType.Circle, shape.Model.Shape.ShapeType);
            // ToJSONStream gives the same text as ToJSON.
            Assert.Equal(ws.ToJSON(), new System.IO.StreamReader(ws.ToJSONStream()).ReadToEnd());
        }
    }

    public class ShapeViewerTests
    {
        private readonly List<string> _scripts = new List<string>();
        private readonly Workspace _ws = new Workspace(new WorkspaceModel { Mode = eSketchMode.Design, FileWidth = 200, FileHeight = 100 });
        private readonly ShapeViewerVM _vm;

        public ShapeViewerTests()
        {
            _vm = new ShapeViewerVM(_ws);
            // Attach hands the view model a callback that receives each script, so _scripts[0] is
            // the first script sent after attaching.
            _vm.WebControl.Attach(_scripts.Add);
        }

        /// <summary>
        /// Builds canvas JSON for a circle in pixels with radius 50, on the workspace's active
        /// layer.
        /// </summary>
        private string Fabric(string id, double x, double y) =>
            "{\"Id\":\"" + id + "\",\"LayerId\":\"" + _ws.ActiveLayer.Model.Id + "\",\"ShapeTypeName\":\"circle\",\"CenterCoords\":[" + x + "," + y + "],\"Radius\":50}";

        [Fact]
        public void PageHoldsTheCanvasScripts()
        {
            Assert.Contains("version:\"5.3.0\"", _vm.WebControl.Html);
            Assert.Contains("function addRect(", _vm.WebControl.Html);
            Assert.StartsWith(_vm.WebControl.InitScript, _scripts[0]);
            Assert.Contains("new fabric.Canvas('canvas'", _scripts[0]);
        }

        [Fact]
        public void CanvasShapesAreScaledByImageSize()
        {
            // With 200 by 100, the centre (50, 40) becomes (0.25, 0.4) and the radius 50 becomes
            // 0.25.
            _vm.AddShapeFromString(Fabric("a", 50, 40));
            var shape = _ws.ActiveShape.Model.Shape;
            // X is divided by the width and Y by the height, the radius by the width.
            Assert.Equal(0.25, shape.Center.X, 6);
            Assert.Equal(0.4, shape.Center.Y, 6);
            Assert.Equal(0.25, shape.Radius, 6);
            Assert.Equal(1, _ws.Version);

            // A second shape with the same id "a" adds nothing.
            _vm.AddShapeFromString(Fabric("a", 1, 1));
            Assert.Single(_ws.ActiveLayer.Shapes);
        }

        [Fact]
        public void CanvasUpdatesChangeAndDropShapes()
        {
            _vm.AddShapeFromString(Fabric("a", 50, 40));
            _vm.AddShapeFromString(Fabric("b", 10, 10));
            // a moves to (20/200, 100/100) = (0.1, 1.0), and b, which is missing from the list, is
            // dropped. The two adds made Version 2, and this update raises it twice more to 4.
            _vm.UpdateShapes("[" + Fabric("a", 20, 100) + "]");

            var a = Assert.Single(_ws.ActiveLayer.Shapes);
            Assert.Equal(0.1, a.Model.Shape.Center.X, 6);
            Assert.Equal(1.0, a.Model.Shape.Center.Y, 6);
            Assert.Equal(4, _ws.Version);

            // An empty update list leaves the shapes as they are.
            _vm.UpdateShapes("[]");
            Assert.Single(_ws.ActiveLayer.Shapes);
        }

        [Fact]
        public void ScriptsFollowModeAndTools()
        {
            // Switching to ReadOnly sends the script that locks every canvas object.
            _ws.ChangeMode(eSketchMode.ReadOnly);
            Assert.Equal("lockObiectAll(true);", _scripts.Last());
            _vm.AddShape(eShapeType.Circle, 0.5, 0.5);
            // The fractions 0.5 and 0.5 are sent as pixels: 0.5 × 200 = 100 and 0.5 × 100 = 50.
            Assert.Equal("addShape(100,50);", _scripts.Last());
            // A fifth of the alpha byte is a fifth of CSS's opacity.
            _vm.SetShapeToDraw(eShapeType.Rectangle, System.Drawing.Color.FromArgb(51, 0, 255, 0));
            Assert.StartsWith("fillColor = 'rgba(0,255,0,0.2)';", _scripts.Last());
        }

        [Fact]
        public void ShapeListFollowsTheActiveLayer()
        {
            // The list view model follows the active layer's shapes through _vm and focuses the
            // active shape.
            var list = new ShapesInfoVM(_vm);
            _vm.AddShapeFromString(Fabric("a", 50, 40));
            Assert.Equal("a", Assert.Single(list.Items).Info.Model.Id);
            Assert.Equal("a", list.Focused.Info.Model.Id);

            // Rebuilt rows: the focused row is the list's own.
            _ws.ActiveShape.ChangeCommment("uwaga");
            Assert.Same(Assert.Single(list.Items), list.Focused);

            // The new layer is made active, and the list shows its shapes, which are none.
            _vm.AddLayer("Nowa", true);
            Assert.Equal("Nowa", _ws.ActiveLayer.Model.Name);
            Assert.Empty(list.Items);
        }

        [Fact]
        public void ShapeOfAnotherLayerRemovedOnTheCanvasLeavesItsLayer()
        {
            _vm.AddShapeFromString(Fabric("a", 50, 40));
            _vm.AddLayer("Nowa", true);

            // Removal by id finds the shape in its own layer, even though a different layer is now
            // active.
            _vm.RemoveShapeFromWorkspace("a");

            Assert.Empty(_ws.Layers.SelectMany(x => x.Shapes));
        }
    }
}
