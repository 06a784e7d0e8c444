/*
 * Supplies the Clients window group as an exported IAppWindowGroup; every property returns a fixed
 * value, with the id taken from AllarenAppWindowGroupIds and the caption from the Names resources.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupKlienci : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Klienci; } }
        public string Caption { get { return Names.Clients; } }
        public object Image { get { return AllarenIcons.Clients; } }
        /// <summary>
        /// Order 1 places Clients directly after Documents at 0.
        /// </summary>
        public float Order { get { return 1; } }
    }
}
