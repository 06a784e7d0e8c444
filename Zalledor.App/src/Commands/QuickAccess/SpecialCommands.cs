/*
 * Adds the start-work and stop-work commands to the quick-access group as well. They keep their
 * inherited behaviour and change only the group and the order, 20 and 21, so start sits directly
 * before stop.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.UserWork;

namespace Zalledor.App.Commands.QuickAccess
{
    [AllarenAppCommandExport]
    internal class StartWorkQuickCommand: StartWorkCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.SzybkiDostep;

        public override float Order => 20;

        #endregion
    }

    [AllarenAppCommandExport]
    internal class StopWorkQuickCommand: StopWorkCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.SzybkiDostep;

        public override float Order => 21;

        #endregion
    }
}
