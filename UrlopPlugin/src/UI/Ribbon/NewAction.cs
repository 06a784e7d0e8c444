/*
 * A ribbon command that opens a new vacation case, using procedure IDs from PluginSettings where 0
 * means not configured. When a cancellation procedure is set, executing shows a menu offering a
 * new case or a withdrawal; otherwise it creates a new case directly. Each path creates the record
 * through UrlopHelper.CreateNewAction and opens it in a record dialog.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.UI;
using Zalledor.UI.Core;
using System;
using System.Collections.Generic;
using FenraNix.UI;
using UrlopPlugin.Helpers;
using UrlopPlugin.Enums;
using UrlopPlugin.Extensions;

namespace UrlopPlugin.UI.Ribbon
{
    [AllarenAppCommandExport]
    public class NewAction : AllarenAppCommand
    {
        /// <summary>
        /// Shared by all instances and computed on the first Status read; ReloadStatus clears it so
        /// that the next read re-evaluates the settings.
        /// </summary>
        private static IUICommandStatus _canExecuteCached;

        public override Guid GroupId { get { return AllarenAppCommandGroupIds.Program; } }

        public override string Caption { get { return "Wniosek urlopowy"; } }

        public override object Image { get { return AllarenIcons.DocumentAdd; } }

        public static int ProcedureId
        {
            // A null setting yields 0, which disables the command.
            get { return PluginSettings.Settings.VacationProcedureId.GetValueOrDefault(); }
        }

        public static int ProcedureCancellationId
        {
            get { return PluginSettings.Settings.VacationCancellationProcedureId.GetValueOrDefault(); }
        }

        public override IUICommandStatus Status
        {
            get { return _canExecuteCached ?? (_canExecuteCached = CanExecute()); }
        }

        public override IUICommandResult ExecuteWithResult()
        {
            return ProcedureCancellationId > 0
                ? CreateMenu() : UICommand.Action(CreateNewCase);
        }

        private UIMenu CreateMenu()
        {
            var menu = new UIMenu();
            menu.Add("Nowy", CreateNewCase);
            if (ProcedureCancellationId > 0)
                menu.Add("Wycofanie urlopu", CreateNewCaseCancellation);

            return menu;
        }

        public static IUICommandStatus CanExecute()
        {
            return UICommandStatus.Create(ProcedureId > 0);
        }

        private void CreateNewCase()
        {
            // The settings may have changed since the status was cached, so the cache is dropped
            // and no case is created.
            if (ProcedureId.Equals(0))
            {
                ReloadStatus();
                return;
            }

            var id = UrlopHelper.CreateNewAction(ProcedureId);
            AllarenUIManager.ShowRecordDialog(id.CreateTID());
        }

        private void CreateNewCaseCancellation()
        {
            var id = UrlopHelper.CreateNewAction(ProcedureCancellationId);
            AllarenUIManager.ShowRecordDialog(id.CreateTID());
        }

        public static void ReloadStatus()
        {
            _canExecuteCached = null;
        }
    }
}
