/*
 * Collects a layer name and an active flag, the two arguments that WorkspaceView.AddLayer takes,
 * and keeps the view they belong to.
 */
using System.ComponentModel;
using Allaren.Sketchbook.UI.Controllers;
using FenraNix.UI.Annotations;

namespace Allaren.Sketchbook.UI.ViewModels
{
    /// <summary>
    /// Dialog for a new layer of the parent's workspace.
    /// </summary>
    [UIController(typeof(AddLayerController))]
    [UIWindowLayout(Width = 300, Height = 120)]
    public class AddLayerVM
    {
        [Browsable(false)]
        public WorkspaceView Parent { get; }

        [DisplayName("Nazwa")]
        [UILayout(0)]
        public string Name { get; set; }

        /// <summary>
        /// False by default, so unless it is ticked, AddLayer given this value adds the layer
        /// without calling SetActiveLayer.
        /// </summary>
        [DisplayName("Aktywna")]
        [UILayout(1)]
        public bool IsActive { get; set; }

        public AddLayerVM(WorkspaceView parent)
        {
            Parent = parent;
        }

        public override string ToString() => "Nowa warstwa";
    }
}
