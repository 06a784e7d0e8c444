/*
 * Describes the payment analysis window group with a fixed Id, resource caption and chart icon;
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
    internal class WindowGroupAnalizyPlatnosci : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.AnalizyPlatnosci; } }
        public string Caption { get { return Names.WindowGroupAnalizyPlatnosci_Caption_Analizy_Platnosci; } }
        public object Image { get { return AllarenIcons.Chart; } }
        public float Order { get { return 16; } }
    }
}
