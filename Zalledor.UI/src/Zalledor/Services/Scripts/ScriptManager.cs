using System;
using System.Collections.Generic;

namespace Zalledor.Services.Scripts
{
    /// <summary>
    /// The script dialogs (choose a script of a contract, run a global script). They are dialogs
    /// of the old core opened by name through <see cref="UI.DialogManager"/>, which says so when
    /// no managed dialog serves the name.
    /// </summary>
    public static class ScriptManager
    {
        /// <summary>
        /// A chosen script.
        /// </summary>
        public class ScriptInfo
        {
            public int ID { get; }

            public ScriptInfo(int id)
            {
                ID = id;
            }
        }

        /// <summary>
        /// Lets the user choose (or write, from the template) a script implementing T; the one
        /// given is preselected. Null when cancelled or not available.
        /// </summary>
        public static ScriptInfo ShowSelectScriptDialog<T>(string template, int? selectedScriptID)
        {
            var prms = new Dictionary<string, string> { ["Contract"] = typeof(T).FullName, ["Template"] = template };
            var result = UI.DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("SelectScript", selectedScriptID?.ToString(), prms);
            return result == null ? null : new ScriptInfo(Convert.ToInt32(result));
        }

        public static void ShowExecuteGlobalScriptDialog() => UI.DialogManager.Show("ExecuteGlobalScript");
    }
}
