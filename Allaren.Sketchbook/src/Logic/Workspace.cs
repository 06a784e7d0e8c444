/*
 * Root of a sketch: it holds the serialized WorkspaceModel and rebuilds Layer wrappers from it. It
 * tracks the active layer and shape and raises events for shape changes, selection and mode.
 * Active ids and mode are written into the model as they change, so ToJSON captures them. Layers
 * and their shapes are rebuilt after each structural edit, so callers should look objects up again
 * by id. Layer adds and removes of shapes bump Version. It also loads the background image as a
 * data URI.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Helpers;
using Allaren.Sketchbook.Models;

namespace Allaren.Sketchbook.Logic
{
    public class Workspace
    {
        public event EventHandler ShapeAdding;
        public event EventHandler ShapeAdded;
        public event EventHandler ActiveLayerSet;
        public event EventHandler ActiveShapeSet;
        public event EventHandler ShapeRemoving;
        public event EventHandler ShapeRemoved;
        public event EventHandler ShapeChanged;
        public event EventHandler ModeChanged;

        /// <summary>
        /// Handlers get NewShapeEventArgs at a point where the shape is not yet in the model.
        /// </summary>
        internal void OnShapeAdding(ShapeInfo shapeInfo)
        {
            var eventArgs = new NewShapeEventArgs { Shape = shapeInfo };
            ShapeAdding?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// The new shape becomes active. SetActiveShape searches only the active layer, so a shape
        /// added to another layer isn't found and ActiveShape turns null. The previously active
        /// shape is then restored.
        /// </summary>
        internal void OnShapeAdded(ShapeInfo shapeInfo)
        {
            var eventArgs = new NewShapeEventArgs { Shape = shapeInfo };
            var previousActiveShape = this.ActiveShape;
            this.SetActiveShape(shapeInfo.Model.Id);
            if (this.ActiveShape == null && previousActiveShape != null)
                this.ActiveLayer?.SetActiveShape(previousActiveShape.Model.Id);
            ShapeAdded?.Invoke(this, eventArgs);
        }

        internal void OnShapeRemoving(ShapeInfo shapeInfo)
        {
            var eventArgs = new NewShapeEventArgs { Shape = shapeInfo };
            ShapeRemoving?.Invoke(this, eventArgs);
        }

        internal void OnShapeRemoved(ShapeInfo shapeInfo)
        {
            var eventArgs = new NewShapeEventArgs { Shape = shapeInfo };
            ShapeRemoved?.Invoke(this, eventArgs);
        }

        internal void OnShapeChanged(ShapeInfo shapeInfo)
        {
            var eventArgs = new NewShapeEventArgs { Shape = shapeInfo };
            ShapeChanged?.Invoke(this, eventArgs);
        }

        public int Version { get; private set; }
        internal WorkspaceModel Model { get; private set; }
        public string BackgroundFileBase64 { get; private set; }
        public List<Layer> Layers { get; private set; } = new List<Layer>();
        /// <summary>
        /// Reading this can change state. When no layer is flagged active, GetActiveLayer activates
        /// the first one and raises ActiveLayerSet.
        /// </summary>
        public Layer ActiveLayer => GetActiveLayer();
        public ShapeInfo ActiveShape => ActiveLayer?.ActiveShape;

        /// <summary>
        /// A model with no layers gets a default one. Layers is still empty here, so SetActiveLayer
        /// finds nothing, and the new layer becomes active when ActiveLayer is first read. A null
        /// Model skips this block.
        /// </summary>
        private void InitializeLayers()
        {
            //tworzymy default layer
            if (Model?.Layers?.Count == 0)
            {
                var id = Guid.NewGuid().ToString();
                Model.Layers.Add(new LayerModel
                {
                    Id = id,
                    Name = "Główna"
                });

                SetActiveLayer(id);
            }
        }

        /// <summary>
        /// The active id is captured before the list is replaced, from the live layers and
        /// otherwise from the model, so the selection survives the rebuild. New Layer objects start
        /// inactive. Reading ActiveLayer here may itself raise ActiveLayerSet.
        /// </summary>
        private void Refresh()
        {
            var currentActiveLayerId = this.ActiveLayer?.Model?.Id ?? this.Model?.ActiveLayerId;
            this.Layers = new List<Layer>();
            if (this.Model.Layers.Count == 0) return;

            foreach (var layer in this.Model.Layers)
            {
                this.Layers.Add(new Layer(layer, this));
            }

            if (!string.IsNullOrEmpty(currentActiveLayerId))
                this.SetActiveLayer(currentActiveLayerId);

        }

        /// <summary>
        /// Throws for every mode other than Design.
        /// </summary>
        internal void CheckIsDesignMode()
        {
            if (this.Model.Mode != eSketchMode.Design) throw new Exception("Przestrzeń robocza nie jest w trybie projektowym!");
        }

        internal Layer GetActiveLayer()
        {
            var activeLayer = Layers?.FirstOrDefault(x => x.IsActive);
            if (activeLayer != null) return activeLayer;

            var layer = Layers?.FirstOrDefault();
            if (layer != null)
            {
                this.SetActiveLayer(layer.Model.Id);
                return layer;
            }

            return null;
        }

        internal void IncrementVersion()
        {
            this.Version = this.Version + 1;
        }

        /// <summary>
        /// ModeChanged fires only on an actual change, with null event args.
        /// </summary>
        public void ChangeMode(eSketchMode mode)
        {
            if (this.Model.Mode != mode)
            {
                this.Model.Mode = mode;
                this.ModeChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Duplicate ids are refused. The new layer isn't activated, and the rebuild keeps the
        /// current active layer.
        /// </summary>
        public void AddLayer(LayerModel model)
        {
            this.CheckIsDesignMode();
            if (GetLayer(model?.Id) != null) throw new Exception("Warstwa o podanym id: " + model.Id + " już istnieje");

            this.Model.Layers.Add(model);
            Refresh();
        }
        /// <summary>
        /// Unknown ids are ignored. The active layer can't be removed, so another layer must be
        /// activated first.
        /// </summary>
        public void RemoveLayer(string layerId)
        {
            this.CheckIsDesignMode();
            var layer = GetLayer(layerId);
            if (layer?.Model == null) return;

            if (layer.IsActive) throw new Exception("Nie można usunąć aktywnej warstwy!");

            this.Model.Layers.Remove(layer.Model);
            Refresh();
        }

        public Layer GetLayer(string layerId)
        {
            return this.Layers?.FirstOrDefault(x => x.Model.Id.Equals(layerId));
        }

        /// <summary>
        /// An unknown id returns without raising an event. Otherwise, layers with that id are
        /// flagged, all others are cleared, and the id is stored in the model.
        /// </summary>
        public void SetActiveLayer(string layerId)
        {
            if (GetLayer(layerId) == null) return;

            foreach (var layer in this.Layers)
            {
                if (layer.Model.Id.Equals(layerId))
                {
                    layer.IsActive = true;
                    Model.ActiveLayerId = layerId;
                }
                else
                {
                    layer.IsActive = false;
                }
            }

            this.ActiveLayerSet?.Invoke(this, null);
        }

        /// <summary>
        /// ActiveShapeSet fires only when a shape results, so clearing the selection or passing an
        /// unknown id raises no event.
        /// </summary>
        public void SetActiveShape(string shapeId)
        {
            this.ActiveLayer?.SetActiveShape(shapeId);
            if (this.ActiveShape != null)
            {
                this.ActiveShapeSet?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The file is read once and cached as a data URI; for example, plan.png gives
        /// data:image/png;base64, followed by the bytes. A missing file returns null and is retried
        /// on the next call. A base64 string that was already set wins over the path.
        /// </summary>
        public string GetBackgroundPhoto()
        {
            if (string.IsNullOrEmpty(this.BackgroundFileBase64) && !string.IsNullOrEmpty(this.Model.FileBackgroundPath))
            {
                var path = this.Model.FileBackgroundPath;
                if (!File.Exists(path)) return null;

                var ext = Path.GetExtension(path).Replace(".", "");
                var bytes = File.ReadAllBytes(path);
                var base64Type = "data:image/" + ext + ";base64,";
                var base64 = Convert.ToBase64String(bytes);
                this.BackgroundFileBase64 = base64Type + base64;
            }
            return BackgroundFileBase64;
        }

        public string ToJSON()
        {
            if (this.Model == null) return null;
            return JsonConvert.SerializeObject(this.Model);
        }

        public Stream ToJSONStream()
        {
            if (this.Model == null) return null;

            MemoryStream ms = new MemoryStream();
            // No BOM is written. The writer leaves the stream open and is disposed before the
            // rewind, which flushes its buffer into the stream.
            using (StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false), 1024, true))
            using (JsonTextWriter jtw = new JsonTextWriter(sw))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(jtw, this.Model);
            }

            // The position is reset so the caller reads from the start. The caller owns the stream
            // and must dispose it.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// After this call, GetBackgroundPhoto returns this value as is and never reads the file.
        /// </summary>
        public void AddBackgroundImage(string base64)
        {
            this.BackgroundFileBase64 = base64;
        }

        /// <summary>
        /// A call such as new Workspace(model) binds here rather than to the overload with an
        /// optional parameter, because C# prefers a candidate that needs no default arguments.
        /// </summary>
        public Workspace(WorkspaceModel model)
        {
            this.Model = model;

            InitializeLayers();
            this.Refresh();
        }

        public Workspace(WorkspaceModel model, string backgroundFileBase64 = null)
        {
            this.Model = model;
            InitializeLayers();
            if (!string.IsNullOrEmpty(backgroundFileBase64))
                this.AddBackgroundImage(backgroundFileBase64);

            this.Refresh();
        }

        public Workspace(string modelJson, string backgroundFileBase64 = null)
        {
            // Null or empty JSON yields a null Model, which Refresh dereferences, so construction
            // then throws.
            this.Model = WorkspaceHelper.GetWorkspaceFromString(modelJson);
            InitializeLayers();
            if (!string.IsNullOrEmpty(backgroundFileBase64))
                this.AddBackgroundImage(backgroundFileBase64);

            this.Refresh();
        }
    }
}
