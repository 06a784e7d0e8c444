/*
 * Describes the others window group: fixed Id, resource caption, boxes icon and Order 100, the
 * highest Order among the groups defined here.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupInne : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Inne; } }
        public string Caption { get { return Names.Others; } }
        public object Image { get { return AllarenIcons.Boxes3; } }
        public float Order { get { return 100; } }
    }
}
