/*
 * Supplies the CRM window group as an exported IAppWindowGroup whose properties each return a
 * fixed value: an id from AllarenAppWindowGroupIds, a caption from Names and a calendar icon.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupCrm : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Crm; } }
        public string Caption { get { return Names.CRM; } }
        public object Image { get { return AllarenIcons.Calendar; } }
        /// <summary>
        /// Order 13 places CRM right after Subscriptions at 12.
        /// </summary>
        public float Order { get { return 13; } }
    }
}
