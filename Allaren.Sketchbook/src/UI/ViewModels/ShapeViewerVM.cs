/*
 * Links the sketch Workspace model to a web canvas: the constructor turns every stored shape into
 * script calls that redraw it, and later commands reach the canvas only by injecting script into
 * WebControl. JSON shape descriptions are read back through AddShapeFromString and UpdateShapes,
 * which convert the geometry with the workspace scale factors, write it into the matching layer
 * and then call Refresh. Selection, double-click and long-touch notifications set or read
 * Workspace.ActiveShape and are raised again as events for other views such as ShapesInfoVM.
 * Positions sent to the canvas are stored values divided by the scale factors, and numbers are
 * written with the invariant culture.
 */
using System;
using System.ComponentModel;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Models;
using Newtonsoft.Json;
using System.Drawing;
using Allaren.Sketchbook.Helpers;
using System.Linq;
using System.Text;
using Allaren.Sketchbook.ResourceClasses;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;
using FenraNix.UI.Threading;


namespace Allaren.Sketchbook.UI.ViewModels
{
    [UIWindow(UIWindowType.Designer)]
    [UIWindowLayout(Width = 1024, Height = 768)] //wielkość komponentu okna
    public class ShapeViewerVM : WorkspaceView
    {
        [UIGroup] //przyciski dostępne w grupie
        [UICommandSection(UICommandSection.Toolbar)]
        public string Tools => Names.Section_Name_Tools;

        /// <summary>
        /// Set only in the constructor; every coordinate conversion and layer lookup below reads
        /// it, so it must not be null.
        /// </summary>
        public override Workspace Workspace { get; }

        protected override bool ShowDefaultButtons { get; set; } = true;

        public override string ToString()
        {
            // A read-only sketch gets the read-only label as its title; any other mode gives an
            // empty string.
            if (Workspace?.Model?.Mode == eSketchMode.ReadOnly)
                return Names.ReadOnly_Name;
            return "";
        }

        [UILayout(0)]
        public WebComponent WebControl { get; }

        public void Refresh()
        {
            // Notifies bindings on WebControl; called after each model update below.
            CallPropertyChanged(nameof(WebControl));
        }

        /// <summary>
        /// All three events are declared as plain EventHandler but are raised with
        /// NewShapeEventArgs, so handlers must cast the arguments to reach the shape.
        /// </summary>
        public event EventHandler ShapeSelected;
        public event EventHandler ShapeDoubleClick;
        public event EventHandler CanvasLongTouched;
        public void OnShapeSelected(string shapeId)
        {
            // An empty id is ignored, and ShapeSelected is raised only if Workspace.ActiveShape is
            // non-null after SetActiveShape.
            if (string.IsNullOrEmpty(shapeId))
                return;
            Workspace.SetActiveShape(shapeId);
            if (Workspace.ActiveShape == null)
                return;
            var e = new NewShapeEventArgs { Shape = Workspace.ActiveShape };

            ShapeSelected?.Invoke(this, e);
        }

        public void OnShapeDoubleClick()
        {
            // Unlike selection, double-click and long touch raise their events without checking
            // ActiveShape, so Shape may be null.
            var e = new NewShapeEventArgs();
            e.Shape = Workspace.ActiveShape;
            ShapeDoubleClick?.Invoke(this, e);
        }
        public void OnCanvasLongTouched()
        {
            var e = new NewShapeEventArgs();
            e.Shape = Workspace.ActiveShape;
            CanvasLongTouched?.Invoke(this, e);
        }

        


        [UICommand(83)] //przycisk ustawi kursor mapy na wybor
        [UIGroup(nameof(Tools))]
        [UIIcon("HandPointer")]
        [DisplayName("Wybierz")]
        public void GetCursor()
        {
            // Passes an empty id rather than null, so SetShapeType does not generate a new GUID
            // for the cursor mode.
            SetShapeType(eShapeType.None, "");
        }

        public IUICommandStatus CanGetCursor()
        {
            // Selection uses GetViewerStatus, while the drawing and removal commands use
            // GetStatus.
            return GetViewerStatus();
        }

        [UICommand(95)] //ustawi kursor do zaznaczania na mapie
        [UIGroup(nameof(Tools))]
        [UIIcon("DrawSquare")]
        [DisplayName("Dodaj kwadrat")]
        public void SetRectangle()
        {
            // Sends the type with a fresh GUID but no colors, so SetColors leaves the canvas color
            // variables as they were.
            SetShapeToDraw(eShapeType.Rectangle);
        }

        public IUICommandStatus CanSetRectangle()
        {
            return GetStatus();
        }

        [UICommand(107)] //ustawi kursor do zaznaczania na mapie
        [UIGroup(nameof(Tools))]
        [UIIcon("DrawCircle")]
        [DisplayName("Dodaj okrąg")]
        public void SetCircle()
        {
            SetShapeToDraw(eShapeType.Circle);
        }

        public IUICommandStatus CanSetCircle()
        {
            return GetStatus();
        }


        [UICommand(119)]
        [UIGroup(nameof(Tools))]
        [UIIcon("Minus")]
        [DisplayName("Usuń kształt")]
        public void RemoveSelected()
        {
            // Acts on the canvas selection only; no layer is changed here.
            RemoveShapeSelected();
        }

        public IUICommandStatus CanRemoveSelected()
        {
            return GetStatus();
        }

        //modyfikuje kanwe przed załadowaniem danych
        private string GetRewriteShapes()
        {
            // Shapes of every layer are drawn, not only those of the active layer.
            var shapeInfos = Workspace.Layers.SelectMany(x => x.Shapes).ToArray();

            if (shapeInfos == null)
                return null;

            var shapesScript = new StringBuilder();
            // The active layer id is written before any shape call, so ActiveLayer must not be
            // null here.
            shapesScript.Append("currentLayerId = " + JsString(Workspace.ActiveLayer.Model.Id) + ";");
            //rysujemy
            foreach (var p in shapeInfos)
            {
                var shape = p.Model.Shape;
                // Records without geometry are skipped; types other than Circle and Rectangle
                // still compute x and y but emit nothing.
                if (shape == null)
                    continue;
                // Stored coordinates are divided by the scale factors: Center (400, 300) with
                // factors 2 and 3 gives x = 200, y = 100. Center must be set for every shape that
                // has geometry.
                var y = shape.Center.Y / Workspace.Model.ScaleFactorY;
                var x = shape.Center.X / Workspace.Model.ScaleFactorX;
                
                if (shape.ShapeType == eShapeType.Circle)
                {
                    // Arguments go y first, then x, and the radius is scaled by ScaleFactorX only.
                    // Invariant formatting keeps a dot as decimal separator, so 2.5 is never
                    // written as 2,5 and the script stays valid JavaScript.
                    var circleFormat =FormattableString.Invariant(
                        $"addCircle({y},{x},{shape.Radius / Workspace.Model.ScaleFactorX},{JsString(p.Model.Id)}, {JsString(p.Model.LayerId)},\n{p.Model.Shape.Angle}, {p.Model.Shape.ScaleX}, {p.Model.Shape.ScaleY}, {JsString(p.Model.Shape.FillColorRgba)},\n{JsString(p.Model.Shape.OutlineColorRgba)});");
                        shapesScript.Append(circleFormat);
                }
                else if (shape.ShapeType == eShapeType.Rectangle)
                {
                    //do wymiaru prostokąta potrzebuje wspórzędnych wierzchołków
                    var firstPoint = p.Model.Shape.Vertices[0];
                    // Vertices must hold at least four points because index 3 is read; fewer
                    // throws ArgumentOutOfRangeException.
                    var secondPoint = p.Model.Shape.Vertices[1];
                    //third not required
                    var forthPoint = p.Model.Shape.Vertices[3]; //remember abut the order

                    //wyliczamy x i y naszego prostokąta
                    var x1 = (firstPoint.X - forthPoint.X) / Workspace.Model.ScaleFactorX;
                    // Width is the distance from vertex 0 to vertex 3 and height from vertex 0 to
                    // vertex 1, in scaled units, which also holds for a rotated rectangle. Example
                    // at scale 1: vertices (0,0), (0,30), unused, (40,0) give width 40 and height
                    // 30.
                    var y1 = (firstPoint.Y - forthPoint.Y) / Workspace.Model.ScaleFactorY;
                    var x2 = (firstPoint.X - secondPoint.X) / Workspace.Model.ScaleFactorX;
                    var y2 = (firstPoint.Y - secondPoint.Y) / Workspace.Model.ScaleFactorY;

                    //http://mathcentral.uregina.ca/QQ/database/QQ.02.14/joe3.html
                    //dzięki temu wiemy jakie powinien mieć wymiary nasz prostokąt
                    var width = Math.Sqrt(Math.Pow(x1, 2) + Math.Pow(y1, 2));
                    var height = Math.Sqrt(Math.Pow(x2, 2) + Math.Pow(y2, 2));

                    // addRect takes height before width and gets no ScaleX or ScaleY, unlike
                    // addCircle.
                    var rectFormat =FormattableString.Invariant(
                        $"addRect({y},{x},{height},{width},{JsString(p.Model.Id)}, \n{JsString(p.Model.LayerId)}, {p.Model.Shape.Angle},{JsString(p.Model.Shape.FillColorRgba)}, \n{JsString(p.Model.Shape.OutlineColorRgba)});");
                    shapesScript.Append(rectFormat);
                }
            }


            return shapesScript.ToString();
        }

        private static string JsString(string value)
        {
            // Produces a single-quoted JavaScript literal with quotes and HTML-sensitive
            // characters escaped, so ids and colors can go straight into injected script.
            return JsonConvert.ToString(value, '\'', StringEscapeHandling.EscapeHtml);
        }

        private void SetShapeType(eShapeType shapeType, string guid = null)
        {
            // A null id is replaced by a new GUID; the type is sent as its integer enum value, so
            // the canvas script must use the same numbering.
            if (guid == null)
                guid = System.Guid.NewGuid().ToString();

            WebControl.InjectScript($"shapeType = {(int)shapeType}; " + $"currentShapeId = " + JsString(guid) + ";");
        }

        private void SetColors(Color? fill, Color? outline)
        {
          
            var sb = new StringBuilder();
            // Only colors that have a value are written; a null argument leaves the matching
            // canvas variable unchanged, and with both null an empty script is injected.
            if (fill.HasValue)
            {
                sb.AppendLine("fillColor = '" + WebHelper.ColorToString(fill.Value) + "'; ");
            }
            if (outline.HasValue)
            {
                sb.AppendLine("strokeColor = '" + WebHelper.ColorToString(outline.Value) + "'; ");
            }
            var colorScript = sb.ToString();
            WebControl.InjectScript(colorScript);
        }
        public void SetShapeToDraw(eShapeType shapeType, Color? fillColor = null, Color? outlineColor = null)
        {
            // Sends the type with a fresh GUID, then any given colors, as two separate scripts.
            SetShapeType(shapeType);
            SetColors(fillColor, outlineColor);
        }

        public void AddShape(eShapeType shapeType, double absolutePositionX, double absolutePositionY, Color? fill = null, Color? outline = null)
        {
            // Example: ShapesInfoVM passes 0.5, 0.5, so with factors 0.5 and 0.25 the canvas
            // receives addShape(1,2). Type and colors are injected before addShape.
            var posX = absolutePositionX * 1 / Workspace.Model.ScaleFactorX;
            var posY = absolutePositionY * 1 / Workspace.Model.ScaleFactorY;
            
            SetShapeToDraw(shapeType, fill, outline);
            WebControl.InjectScript(FormattableString.Invariant($"addShape({posX},{posY});"));
        }

        public void AddShapeFromString(string jsonStr)
        {
            // Null JSON values leave defaults and unknown members are ignored, so partial shape
            // objects still deserialize.
            var jsonSerializerSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            var shapeInfoModel = JsonConvert.DeserializeObject<ShapeModelFabric>(jsonStr, jsonSerializerSettings);

            if (shapeInfoModel == null)
                return;

            // A shape whose layer is not found, or whose id already exists in that layer, is
            // ignored, so the same JSON sent twice adds one shape.
            var layer = Workspace.GetLayer(shapeInfoModel.LayerId);
            if (layer == null)
                return;
            if (layer.GetShape(shapeInfoModel.Id) == null)
            {
                // The JSON id replaces the GUID made by the ShapeInfoModel constructor, so canvas
                // and model use the same id; GetBase gets the current scale factors.
                var info = new ShapeInfoModel
                {
                    Shape = shapeInfoModel.GetBase(Workspace.Model.ScaleFactorX, Workspace.Model.ScaleFactorY),
                    Id = shapeInfoModel.Id,
                    LayerId = shapeInfoModel.LayerId
                };
                // If the layer rejects the shape, the canvas copy is removed by id and the
                // exception is dropped so canvas and layer match; Refresh runs only on success.
                try

                {
                    layer.AddShape(info);
                }
                catch
                {
                    WebControl.InjectScript("removeById(" + JsString(info.Id) + ");"); //usuwamy kształt w konterolce bo nie udało się dodać go w warstwie
                    return;
                }
                Refresh();
            }
        }

        public void RemoveShapeFromWorkspace(string id)
        {
            // Removes the id from the first layer that holds it, or from the active layer when
            // none does, then notifies the view.
            var layer = Workspace.Layers.FirstOrDefault(x => x.GetShape(id) != null) ?? Workspace.ActiveLayer;
            layer.RemoveShape(id);
            Refresh();
        }

        public void RemoveShapeSelected()
        {
            // Both removal helpers act on the canvas only; neither changes a layer.
            WebControl.InjectScript("removeSelected();");
        }
        public void RemoveShape(string id)
        {
            WebControl.InjectScript("removeById(" + JsString(id) + ");");
        }

        public void UpdateShapes(string jsonStr)
        {
            var jsonSerializerSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            var shapeInfoModels =
                JsonConvert.DeserializeObject<ShapeModelFabric[]>(jsonStr, jsonSerializerSettings);

            if (shapeInfoModels == null)
                return;
            // Null entries and entries without an id are dropped; each remaining entry needs a
            // LayerId, because Equals is called on it below.
            shapeInfoModels = shapeInfoModels.Where(x => !string.IsNullOrEmpty(x?.Id)).ToArray();

            foreach (var layer in Workspace.Layers)
            {
                var infoModels =
                    shapeInfoModels.Where(x => x.LayerId.Equals(layer.Model?.Id)).ToArray();

                // A layer with no incoming entries is left as it is, so its shapes are not removed
                // even when absent from the JSON.
                if (infoModels == null || infoModels.Length < 1)
                {
                    //brak aktualizacji
                    continue;
                }
                //remove objects which are not in the updated group
                foreach (var shapeInfo in layer.Shapes.Select(x => x.Model.Id).Except(infoModels.Select(x => x.Id).ToArray()).ToArray())
                {
                    // The ids are copied with ToArray before removal, so RemoveShape does not
                    // alter the sequence being enumerated.
                    layer.RemoveShape(shapeInfo);
                }
                //update remain objects
                var layerIds = layer.Shapes.Select(x => x.Model.Id).ToArray();
                foreach (var infoModelFromControl in infoModels)
                {
                    if (layerIds.Contains(infoModelFromControl.Id))
                    {
                        var shapeFromLayer =
                            layer.GetShape(infoModelFromControl.Id);

                        if (shapeFromLayer == null)
                            continue;
                        //change data in the shape
                        shapeFromLayer.ChangeGeometry(infoModelFromControl.GetBase(Workspace.Model.ScaleFactorX, Workspace.Model.ScaleFactorY));
                        // The version rises once per updated shape, so two updated shapes add two.
                        Workspace.IncrementVersion();
                    }
                }
            }
            // Runs once per call, even when no layer was updated.
            Refresh();
        }

        public void SetActiveObject(string id)
        {

            // An empty id is ignored; otherwise the canvas selects the object first and the
            // workspace marks it active second.
            if (string.IsNullOrEmpty(id)) return;
            WebControl.InjectScript($"setActivObjects({JsString(id)});");
            Workspace.SetActiveShape(id);
        }

        /// <summary>
        /// Subscribed to Workspace.ModeChanged: locks every canvas object in ReadOnly mode and
        /// unlocks them in any other mode.
        /// </summary>
        internal void ModeChanged(object sender, System.EventArgs e)
        {
            if (Workspace?.Model?.Mode == eSketchMode.ReadOnly)
            {
                WebControl.InjectScript("lockObiectAll(true);");
            }
            else
            {
                WebControl.InjectScript("lockObiectAll(false);");
            }
        }

        public void SetBackgroundWidth(int width)
        {
            if (Workspace?.Model == null)
                return;
            // A stored width of 0 counts as unset: the first call stores the width, the same value
            // again changes nothing, and a different value throws. Example: 0 then 800 stores 800;
            // 800 then 1024 throws.
            if (Workspace.Model.FileWidth != 0 && Workspace.Model.FileWidth != width)
            {
                throw new Exception("Szerokość obrazu jest różna od wartości w modelu!");
            }
            Workspace.Model.FileWidth = width;
        }

        public void SetBackgroundHeight(int height)
        {
            if (Workspace?.Model == null)
                return;
            // Same rule as for the width: 0 means unset, and a different height from the stored
            // one throws.
            if (Workspace.Model.FileHeight != 0 && Workspace.Model.FileHeight != height)
            {
                throw new Exception("Wysokość obrazu jest różna od wartości w modelu!");
            }
            Workspace.Model.FileHeight = height;
        }

        public string GetBackgroundPhoto()
        {
            return Workspace.GetBackgroundPhoto();
        }

        public ShapeViewerVM(Workspace model, bool showDefaultButtons = true)
        {
            Workspace = model;
            ShowDefaultButtons = showDefaultButtons;
            // The startup script is built in a fixed order and given to WebComponent at creation:
            // init code, shapes, lock, selection handler, discard, and last the reselection of the
            // active shape.
            string resultScript = WebHelper.GetInitScript();
            var shapesScript = GetRewriteShapes();
            
            // The shape calls are enclosed between ignoreSelection = true and ignoreSelection =
            // false.
            resultScript +=
                "ignoreSelection = true;";
            if (!string.IsNullOrEmpty(shapesScript))
            {
                resultScript += shapesScript;
            }

            
            // Read-only sketches are locked in the startup script; later mode changes go through
            // ModeChanged.
            if (model.Model.Mode == eSketchMode.ReadOnly)
            {
                resultScript += "lockObiectAll(true);";               
            }
            // The selection-updated handler is attached only after the shapes have been added.
            resultScript += "canvas.on('selection:updated', objectSelectedHandler);";
            //discard all before setctive object
            resultScript += "discardAll();";
            resultScript += "ignoreSelection = false;";
            // Reselects the stored active shape after ignoreSelection is cleared; skipped when
            // there is no active shape id.
            if (!string.IsNullOrEmpty(Workspace.ActiveShape?.Model?.Id))
                resultScript += $"setActivObjects({JsString(Workspace.ActiveShape?.Model?.Id)});";


            var html = WebHelper.BuildMainHtml();
           
            // WebControl is created once, from the main HTML, this view model and the startup
            // script, and has no setter afterwards.
            WebControl = new WebComponent(html, this, resultScript);

            //muszą być oddzielnie, w przeciwnym przypadku potrzebne będzie przeładowanie
            Workspace.ModeChanged += ModeChanged;



        }
    }
}
