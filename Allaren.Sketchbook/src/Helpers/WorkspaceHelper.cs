/*
 * Turns workspace JSON into a WorkspaceModel, and makes deep copies of a live workspace's model by
 * a JSON round trip.
 */
using Newtonsoft.Json;
using System;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Models;
using Allaren.Sketchbook.ResourceClasses;

namespace Allaren.Sketchbook.Helpers
{
    public static class WorkspaceHelper
    {
        public static WorkspaceModel GetWorkspaceFromString(string workspaceJson)
        {
            // Null or empty text returns null instead of throwing. The JSON literal null
            // deserializes to null and throws.
            if (string.IsNullOrEmpty(workspaceJson)) return null;

            var workspace = JsonConvert.DeserializeObject<WorkspaceModel>(workspaceJson);

            if (workspace == null) throw new Exception(Names.Workspace_Model_Deserialize_Error);

            return workspace;
        }

        /// <summary>
        /// The copy shares no objects with the live model, so edits to it never reach the
        /// workspace.
        /// </summary>
        public static WorkspaceModel GetWorkspaceModelCopy(Workspace workspace)
        {
            if (workspace?.Model == null) return null;

            var json = workspace.ToJSON();
            return JsonConvert.DeserializeObject<WorkspaceModel>(json);
        }
    }
}
