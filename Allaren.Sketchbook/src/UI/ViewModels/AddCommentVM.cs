/*
 * Holds the shape whose comment is being edited, together with the edited text, which starts as
 * the shape's current comment.
 */
using System.ComponentModel;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.UI.Controllers;
using FenraNix.UI.Annotations;

namespace Allaren.Sketchbook.UI.ViewModels
{
    /// <summary>
    /// Dialog for a shape's comment; the controller writes it back to the shape.
    /// </summary>
    [UIController(typeof(AddCommentController))]
    [UIWindowLayout(Width = 400, Height = 200)]
    public class AddCommentVM
    {
        [Browsable(false)]
        public ShapeInfo Info { get; }

        [DisplayName("Komentarz")]
        [UIString(UIStringType.MultiLine)]
        [UILayout(0)]
        public string Comment { get; set; }

        public AddCommentVM(ShapeInfo info)
        {
            Info = info;
            // The null-conditional reads leave Comment null, instead of throwing, when info or its
            // Model is null.
            Comment = info?.Model?.Comment;
        }

        public override string ToString() => "Komentarz";
    }
}
