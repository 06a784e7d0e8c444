/*
 * Service-only command that builds a new CacheManagerVM on each run and passes it to
 * AllarenUIManager.ShowView.
 */
using Zalledor.UI.Cache.ViewModels;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowCacheCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => "Cache";
        public override object Image => AllarenIcons.Dynamic;
        /// <summary>
        /// Several shown diagnostics commands share Order 1, so the host decides their relative
        /// placement.
        /// </summary>
        public override float Order => 1;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            AllarenUIManager.ShowView(new CacheManagerVM());
        }
    }
}
