/*
 * Describes the cashbox window group: fixed Id, resource caption, cash register icon and Order 4,
 * marked with the group export attribute like the rest.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupKasa : ELMEVEX.App.Windows.IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Kasa; } }
        public string Caption { get { return Names.Cashbox; } }
        public object Image { get { return AllarenIcons.CashRegister; } }
        public float Order { get { return 4; } }
    }
}
