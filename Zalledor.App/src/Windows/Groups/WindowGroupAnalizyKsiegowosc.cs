/*
 * Describes the accounting analysis window group with a fixed Id, resource caption and chart icon;
 * its Order of 16 equals that of the other two analysis groups.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupAnalizyKsiegowosc : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.AnalizyKsiegowosc; } }
        public string Caption { get { return Names.WindowGroupAnalizyKsiegowosc_Caption_Analizy_Ksiegowosc; } }
        public object Image { get { return AllarenIcons.Chart; } }
        public float Order { get { return 16; } }
    }
}
