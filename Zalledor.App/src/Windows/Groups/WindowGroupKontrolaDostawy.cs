/*
 * Supplies the delivery-control window group as an exported IAppWindowGroup. Each property returns
 * a fixed value: an id from AllarenAppWindowGroupIds, a caption from the Names resources and a
 * worker icon.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.UI;
using ELMEVEX.App.Windows;
using Zalledor.App.Core.Resources;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupKontrolaDostawy : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.KontrolaDostawy; } }
        public string Caption { get { return Names.WindowGroupKontrolaDostawy_Caption_Kontrola_dostawy; } }
        public object Image { get { return AllarenIcons.Worker; } }
        /// <summary>
        /// Order 6 places Delivery control between Cashbox at 4 and Tickets at 10.
        /// </summary>
        public float Order { get { return 6; } }
    }
}
