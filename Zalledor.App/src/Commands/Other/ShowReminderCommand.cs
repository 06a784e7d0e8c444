/*
 * Adds a command to the basic group that opens the reminder window for the current moment, and
 * hides it unless the global configuration turns the reminder module on.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Services.Messaging;
using Zalledor.UI;

namespace Zalledor.App.Commands.Other
{
    [AllarenAppCommandExport]
    internal class ShowReminderCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.Podstawowe;

        public override string Caption => Names.ShowReminderCommand_Caption_Przypominacz;
        public override object Image => AllarenIcons.Timer;

        public override float Order => 5;

        public override FenraNix.UI.IUICommandStatus Status
        {
            get
            {
                // The ModPrzypominacz setting is converted to bool with false as the default, so a
                // value that cannot be converted hides the command rather than showing it.
                if (!AllarenDataHelper.TryChangeTypeDefault<bool>(ApplicationInfo.GlobalConfig["ModPrzypominacz"], false))
                    return FenraNix.UI.UICommandStatus.UnavailableHidden;

                return FenraNix.UI.UICommandStatus.Available;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// DateTime.Now is read when the command runs, so the reminder opens for the moment of the
        /// click.
        /// </summary>
        public override void Execute() => ReminderUIManager.Show(DateTime.Now);

        #endregion
    }
}
