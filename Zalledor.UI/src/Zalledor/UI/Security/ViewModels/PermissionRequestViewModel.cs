using System.Collections.Generic;
using Zalledor.Security;

namespace Zalledor.UI.Security.ViewModels
{
    /// <summary>
    /// Shows the permission keys and records the user lacks, to ask for them.
    /// </summary>
    public class PermissionRequestViewModel
    {
        public IList<PermissionKey> Keys { get; set; }
        public IList<IRecordInfo> Records { get; set; }
    }
}
