/*
 * Describes the Kpir window group: fixed Id, resource caption, certificate icon and Order 17, just
 * before the controlling group's 17.5.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupKpir : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Kpir; } }
        public string Caption { get { return Names.WindowGroupKpir_Caption_Kpir; } }
        public object Image { get { return AllarenIcons.Certificate; } }
        public float Order { get { return 17; } }
    }
}
