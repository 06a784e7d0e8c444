/*
 * Describes the analysis window group: fixed Id, resource caption, B2b icon and Order 16, the same
 * Order value as the accounting and payment analysis groups.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.UI;
using ELMEVEX.App.Windows;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupAnalizy : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Analizy; } }
        public string Caption { get { return Names.Analysis; } }
        public object Image { get { return AllarenIcons.B2b; } }
        public float Order { get { return 16; } }
    }
}
