/*
 * Describes the documents window group: fixed Id, resource caption, documents icon and Order 0,
 * the lowest Order among the groups defined here.
 */
using Zalledor.App.Attributes;
using System;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
    [AllarenAppWindowGroupExport]
    internal class WindowGroupDokumenty : IAppWindowGroup
    {
        public Guid Id { get { return AllarenAppWindowGroupIds.Dokumenty; } }
        public string Caption { get { return Names.Documents; } }
        public object Image { get { return AllarenIcons.Documents; } }
        public float Order { get { return 0; } }
    }
}
