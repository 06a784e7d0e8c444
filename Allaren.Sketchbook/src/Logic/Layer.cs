/*
 * Wraps a LayerModel, whose ShapeInfos list is the stored data, with ShapeInfo objects built from
 * that list, and tracks which shape is active. Every add or remove edits the model list first and
 * then rebuilds all wrappers from it. Because of this, ShapeInfo instances held by callers are
 * replaced and should be looked up again by id. Mode checks, events and the version counter go
 * through the owning Workspace.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Allaren.Sketchbook.Models;
using Allaren.Sketchbook.ResourceClasses;

namespace Allaren.Sketchbook.Logic
{
    public class Layer
    {
        private ShapeInfo _activeShape;

        internal Workspace Workspace { get; }

        public LayerModel Model { get; private set; }

        [JsonIgnore]
        public List<ShapeInfo> Shapes { get; private set; } = new List<ShapeInfo>();

        /// <summary>
        /// The setter also writes the shape's id into the model, so the selection is saved with the
        /// JSON. A null shape clears the id.
        /// </summary>
        public ShapeInfo ActiveShape
        {
            get
            {
                return _activeShape;
            }
            private set
            {
                _activeShape = value;
                Model.ActiveShapeId = _activeShape?.Model?.Id;
            }
        }
        public bool IsActive { get; set; }

        /// <summary>
        /// The rebuild discards cached data in the old wrappers. It then restores the active shape
        /// by the id stored in the model.
        /// </summary>
        private void Refresh()
        {
            this.Shapes = new List<ShapeInfo>();
            if (Model.ShapeInfos == null) return;

            foreach (var shape in Model.ShapeInfos)
            {
                this.Shapes.Add(new ShapeInfo(shape, this));
            }

            if (!string.IsNullOrEmpty(Model.ActiveShapeId))
                this.SetActiveShape(Model.ActiveShapeId);
        }

        /// <summary>
        /// The order is: mode check, then the Adding event with a temporary wrapper, then the model
        /// change, rebuild and version bump, and finally the Added event with the rebuilt wrapper.
        /// </summary>
        public void AddShape(ShapeInfoModel shapeInfo)
        {
            Workspace.CheckIsDesignMode();
            var info = new ShapeInfo(shapeInfo, this);
            Workspace.OnShapeAdding(info);
            Model.ShapeInfos.Add(shapeInfo);
            Refresh();

            var shape = GetShape(shapeInfo.Id);
            Workspace.IncrementVersion();
            Workspace.OnShapeAdded(shape);
        }

        public ShapeInfo GetShape(string shapeId)
        {
            // Returns null when no shape has the id.
            return this.Shapes?.FirstOrDefault(x => x.Model.Id.Equals(shapeId));
        }

        public void SetActiveShape(string shapeId)
        {
            this.ActiveShape = GetShape(shapeId);
        }

        public void RemoveShape(string shapeId)
        {
            Workspace.CheckIsDesignMode();
            var shape = GetShape(shapeId);
            if (shape != null)
            {
                Workspace.OnShapeRemoving(shape);
                Model.ShapeInfos.Remove(shape.Model);
                Refresh();
                Workspace.IncrementVersion();
                Workspace.OnShapeRemoved(shape);
            }
        }

        public Layer(LayerModel model, Workspace workspace)
        {
            Model = model;

            Refresh();

            // Refresh runs before Workspace is assigned, which works because ShapeInfo keeps only
            // the layer. A null workspace is accepted. Otherwise, the layer's id must already be
            // in the workspace model's layers.
            if (workspace != null && workspace?.Model?.Layers?.FirstOrDefault(x => x.Id.Equals(model.Id)) == null)
            {
                throw new Exception(Names.Layer_Parent_Workspace_Error);
            }

            this.Workspace = workspace;
        }
    }
}
