/*
 * Serialized state of a workspace: background file path and size, mode, active layer id and
 * layers. It also gives scale factors derived from the file size.
 */
using System.Collections.Generic;
using Allaren.Sketchbook.Enums;

namespace Allaren.Sketchbook.Models
{
    public class WorkspaceModel
    {
        public string FileBackgroundPath { get; set; }
        public int FileHeight { get; set; }
        public int FileWidth { get; set; }
        public eSketchMode Mode { get; set; }
        /// <summary>
        /// ScaleFactorX is built from FileWidth and ScaleFactorY from FileHeight. A height of 500
        /// gives 1/500 = 0.002.
        /// </summary>
        public double ScaleFactorX => GetScaleFactor(this.FileWidth);
        public double ScaleFactorY => GetScaleFactor(this.FileHeight);
        public string ActiveLayerId { get; set; }
        /// <summary>
        /// Starts empty, so Workspace adds a default layer unless JSON supplies layers.
        /// </summary>
        public List<LayerModel> Layers { get; set; } = new List<LayerModel>();

        /// <summary>
        /// A zero size returns 1 instead of dividing by zero, so coordinates pass through unscaled.
        /// A width of 800 gives 0.00125.
        /// </summary>
        private double GetScaleFactor(int dimension)
        {
            if (dimension == 0) return 1;

            return 1 / (double)dimension;
        }
    }
}
