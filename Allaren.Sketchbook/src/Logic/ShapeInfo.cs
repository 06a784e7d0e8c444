/*
 * Wraps one ShapeInfoModel and its owning layer. Arbitrary data is stored as JSON text in the
 * model, and the last deserialized object is cached. Data, geometry and comment edits raise the
 * workspace's ShapeChanged event.
 */
using Newtonsoft.Json;
using Allaren.Sketchbook.Models;

namespace Allaren.Sketchbook.Logic
{
    public class ShapeInfo
    {
        private object _data;

        public Layer Layer { get; }
        public ShapeInfoModel Model { get; private set; }

        /// <summary>
        /// Clearing the cache makes the next GetData parse the new JSON.
        /// </summary>
        public void SetData(object data)
        {
            var json = JsonConvert.SerializeObject(data);
            this.Model.Data = json;
            _data = null;

            this.Layer?.Workspace?.OnShapeChanged(this);
        }

        /// <summary>
        /// A parse failure is swallowed and leaves the cache null, so the next call tries again.
        /// </summary>
        public T GetData<T>()
        {
            if (Model?.Data == null) return default(T);
            if (_data != null) return (T)_data;

            _data = null;
            try
            {
                _data = JsonConvert.DeserializeObject<T>(this.Model.Data);
            }
            catch { }


            return (T)_data;
        }

        public void ChangeGeometry(ShapeModel model)
        {
            this.Layer?.Workspace?.CheckIsDesignMode();
            this.Model.Shape = model;
            this.Layer?.Workspace?.OnShapeChanged(this);
        }

        /// <summary>
        /// Unlike ChangeGeometry, this runs in any mode because it has no design-mode check.
        /// </summary>
        public void ChangeCommment(string comment)
        {
            this.Model.Comment = comment;
            this.Layer?.Workspace?.OnShapeChanged(this);
        }

        public ShapeInfo(ShapeInfoModel model, Layer layer)
        {
            this.Model = model;
            this.Layer = layer;
        }
    }
}
