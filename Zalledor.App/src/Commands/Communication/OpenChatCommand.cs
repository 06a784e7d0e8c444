/*
 * Launches an external executable from the application's startup folder, passing it the loaded
 * profile, user login and database connection details as named command-line arguments. The command
 * is offered only to users holding the communication module permission. A missing executable or
 * missing configuration stops Execute with an exception before anything is started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.Security.Cryptography;
using Zalledor.UI;

namespace Zalledor.App.Commands.Communication
{
    [AllarenAppCommandExport]
    class OpenChatCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Komunikacja;
        public override string Caption => Zalledor.ResourcesClasses.Names.Chat;
        public override object Image => AllarenIcons.Chat;
        public override float Order => 0;
        /// <summary>
        /// Without the permission the command is hidden instead of being shown as unavailable.
        /// </summary>
        public override IUICommandStatus Status => UserInfo.HasPermission(ePracownikUprawnienie.DostepDoModulowAllarenEnum_Komunikacja) ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;


        public override void Execute()
        {
            var path = Path.Combine(Application.StartupPath, "vphone/vphone.exe");
            if (!File.Exists(path)) throw new Exception(Names.OpenChatCommand_Execute_Nie_znaleziono_programu_Allaren_Phone_);

            var config = AllarenAppLoader.Config;
            if (config == null) throw new Exception(Names.OpenChatCommand_Execute_Nie_znaleziono_konfiguracji_programu_);

            var args = new ELMEVEX.Diagnostics.CommandLineArgumentCollection();
            args.Add("vprofile", config.AllarenProfile.Trim());
            args.Add("vuser", config.AllarenUserLogin);
            // A password already stored encrypted in the configuration is passed through as it is;
            // a plain one is encrypted first.
            args.Add("vpass", config.AllarenUserPassEnc ? config.AllarenUserPass : CryptographyHelper.Encrypt(config.AllarenUserPass));
            // Host and port travel as one argument, e.g. address db1 with port 5432 becomes
            // db1:5432.
            args.Add("dbhost", $"{config.DbAddress}:{config.DbPort}");
            args.Add("dbname", config.DbName);
            args.Add("dbuser", config.DbUser);
            args.Add("dbpass", config.DbUserPassEnc ? config.DbUserPass : CryptographyHelper.Encrypt(config.DbUserPass));

            using (var p = new Process())
            {
            p.StartInfo = new ProcessStartInfo(path, args.GetAsCommandLine()) { UseShellExecute = false };


            p.EnableRaisingEvents = true;
            p.Start();
            // Blocks until the started program waits for input; leaving the using block then
            // disposes only the Process object, while the launched program keeps running.
            p.WaitForInputIdle();
            }
        }
    }
}
