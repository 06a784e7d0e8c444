using System.ComponentModel;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;

namespace Allaren.Sketchbook.UI
{
    /// <summary>
    /// One grid row per shape of the active layer; only the comment can be edited.
    /// </summary>
    public class ShapeInfoRow
    {
        [Browsable(false)]
        public ShapeInfo Info { get; }

        [DisplayName("Etykieta")]
        public string Label => Info.Model.Label;

        [DisplayName("Kształt")]
        public eShapeType ShapeType => Info.Model.Shape?.ShapeType ?? eShapeType.None;

        [DisplayName("Komentarz")]
        public string Comment
        {
            get => Info.Model.Comment;
            set => Info.ChangeCommment(value);
        }

        [DisplayName("Autor")]
        public string AuthorName => Info.Model.AuthorName;

        public ShapeInfoRow(ShapeInfo info)
        {
            Info = info;
        }
    }
}
