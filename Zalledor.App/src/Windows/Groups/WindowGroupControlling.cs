/*
 * Describes the controlling window group with a fixed Id, resource caption and book icon; its
 * Order of 17.5 is fractional and comes after the Kpir group's 17.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupControlling : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Controlling; } }
        public string Caption { get { return Names.WindowGroupControlling_Caption_Controlling; } }
        public object Image { get { return AllarenIcons.Book; } }
        public float Order { get { return 17.5f; } }
    }
}
