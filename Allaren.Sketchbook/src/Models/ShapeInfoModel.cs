using System;

namespace Allaren.Sketchbook.Models
{
    /// <summary>
    /// model informacji o kształcie
    /// </summary>
    public class ShapeInfoModel
    {
        /// <summary>
        /// A new guid is assigned on construction, so every instance has an id unless one is set
        /// explicitly.
        /// </summary>
        public string Id { get; set; }
        public string LayerId { get; set; }
        public string AuthorName { get; set; }
        public int? AuthorId { get; set; }
        
        /// <summary>
        /// dołączenie informacji do pojedyńczej strony
        /// </summary>
        public int Page { get; set; }
        public ShapeModel Shape { get; set; }

        /// <summary>
        /// Etykieta ShapeInfo
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Komentarz ShapeInfo
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Dane powiązane z informacją o kształcie w formie Base64
        /// </summary>
        public string Data { get; set; }

        public ShapeInfoModel()
        {
            this.Id = Guid.NewGuid().ToString();
        }
    }
}
