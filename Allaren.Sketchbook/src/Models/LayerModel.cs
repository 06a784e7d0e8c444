/*
 * Holds a layer's ids, the id of its active shape and its list of shape records, which starts
 * empty.
 */
using System.Collections.Generic;

namespace Allaren.Sketchbook.Models
{
    public class LayerModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ActiveShapeId { get; set; }
        public List<ShapeInfoModel> ShapeInfos { get; set; } = new List<ShapeInfoModel>();
    }
}
