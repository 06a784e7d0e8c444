/*
 * Describes the subscriptions window group: fixed Id, resource caption, agreement icon and Order
 * 12, marked with the group export attribute like the other groups.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupAbonamenty : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Abonamenty; } }
        public string Caption { get { return Names.Subscriptions; } }
        public object Image { get { return AllarenIcons.Agreement; } }
        public float Order { get { return 12; } }
    }
}
