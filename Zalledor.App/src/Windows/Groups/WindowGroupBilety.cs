/*
 * Describes the tickets window group: fixed Id, resource caption, bus icon and Order 10, marked
 * with the group export attribute like the other groups.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.UI;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupBilety : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Bilety; } }
        public string Caption { get { return Names.Tickets; } }
        public object Image { get { return AllarenIcons.Bus; } }
        public float Order { get { return 10; } }
    }
}
