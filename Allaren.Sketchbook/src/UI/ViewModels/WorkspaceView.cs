using System;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Models;
using FenraNix.UI;
using FenraNix.UI.Components;

namespace Allaren.Sketchbook.UI.ViewModels
{
    /// <summary>
    /// Base of the views over one workspace. The tool buttons show only with ShowDefaultButtons;
    /// the editing ones are enabled only in Design mode.
    /// </summary>
    public abstract class WorkspaceView : TreeRelationModelBase
    {
        public abstract Workspace Workspace { get; }

        protected abstract bool ShowDefaultButtons { get; set; }

        /// <summary>
        /// Status of the commands that change shapes.
        /// </summary>
        protected IUICommandStatus GetStatus()
        {
            if (!ShowDefaultButtons)
                return UICommandStatus.UnavailableHidden;

            return UICommandStatus.Create(Workspace?.Model?.Mode == eSketchMode.Design);
        }

        /// <summary>
        /// Status of the commands that only look at the canvas, so they work in every mode.
        /// </summary>
        protected IUICommandStatus GetViewerStatus()
        {
            return UICommandStatus.CreateAbsolute(ShowDefaultButtons);
        }

        public void AddLayer(string name, bool isActive)
        {
            var id = Guid.NewGuid().ToString();
            Workspace.AddLayer(new LayerModel { Id = id, Name = name });
            if (isActive)
                Workspace.SetActiveLayer(id);
        }
    }
}
