/*
 * Tools command that opens the API test dialog and waits for it to close. It is hidden for users
 * without the employee permission it checks. The dialog is told whether a marker file exists in
 * the application's startup folder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;

using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Web.API.Forms;
using ELMEVEX.Diagnostics;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    [SuppressMessage("ReSharper", "LocalizableElement")]
    internal class ShowApiTesterCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.APITesting;
        public override object Image => null;

        /// <summary>
        /// This checks UserInfo.HasPermission directly instead of using the base helper, which
        /// gives either Available or UnavailableHidden.
        /// </summary>
        public override IUICommandStatus Status => UserInfo.HasPermission(ePracownikUprawnienie.PracownikUprawnienieDlaUslugDodatkowych)
            ? UICommandStatus.Available
            : UICommandStatus.UnavailableHidden;

        public override void Execute()
        {
            // The using block disposes the form once ShowDialog returns.
            using (var form = new ApiTestDialog(File.Exists(Path.Combine(Application.StartupPath, "devrctrl.inst"))))
                form.ShowDialog();
        }
    }
}
