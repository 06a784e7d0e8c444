using System.Collections.Generic;

namespace Zalledor.UI.Dialogs.Interfaces.LegacyMode
{
    /// <summary>
    /// What a legacy-mode dialog is opened with: the main parameter (a record, a file...), the
    /// named parameters, and the value it gives back.
    /// </summary>
    public class LegacyModeParams
    {
        public string MainParam { get; }
        public IDictionary<string, string> Params { get; }
        public object Result { get; set; }

        public LegacyModeParams(string mainParam, IDictionary<string, string> prms = null)
        {
            MainParam = mainParam;
            Params = prms ?? new Dictionary<string, string>();
        }
    }
}
