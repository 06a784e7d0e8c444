using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.Standard;
using Zalledor.App.Resources;
using Zalledor.Data.DB;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class VerifyAllarenInstallationCommand : ShowDataGridInFullViewCommandBase
   {
      class FileInfoModel
      {
         [UIListColumn(71, Order = 0, Size = 5)]
         public string FileName { get; internal set; }

         [UIListColumn(73, Order = 1, Size = 1, Alignment = UIAlignment.Center)]
         public string Patch { get; internal set; }

         [UIListColumn(75, Order = 1, Size = 2)]
         public string Status { get; internal set; }
      }

      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.VerifyAllarenInstallationCommand_Caption_Sprawdz_instalacje_programu;
      public override object Image => null;
      public override float Order => 8;

      public override IUICommandStatus Status => UICommandStatus.Available;

      public VerifyAllarenInstallationCommand()
      {
      }

      /// <summary>
      /// One row per file of the program's folder and of its "modules" folder: the file's version
      /// (an assembly's, or the build that package.info, the installation's own stamp, names) and
      /// whether it is the program's build (ApplicationInfo).
      /// </summary>
      protected override object GetData()
      {
         var folder = ApplicationInfo.Folders.ApplicationStartup;
         var modules = Path.Combine(folder, "modules");
         var build = ApplicationInfo.AllarenBuildVersion;
         var files = Directory.GetFiles(folder).Concat(Directory.Exists(modules) ? Directory.GetFiles(modules) : new string[0]);

         return files
            .Select(x => new { File = x, Version = GetVersion(x) })
            .Select(x => new FileInfoModel
            {
               FileName = x.File.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar),
               Patch = x.Version,
               // "2024.01.01" and "2024.1.1.0" both name the build of 2024-01-01, patch 0.
               Status = x.Version == null ? null
                  : Version.TryParse(x.Version, out var v) && v.Major == build.Year && v.Minor == build.Month && v.Build == build.Day && Math.Max(v.Revision, 0) == ApplicationInfo.AllarenPatchVersion
                     ? Names.VerifyAllarenInstallationCommand_GetData_Zgodna_z_wersja_programu
                     : Names.VerifyAllarenInstallationCommand_GetData_Inna_wersja_niz_program
            })
            .OrderBy(x => x.FileName)
            .ToList()
            .AsReadOnly();
      }

      /// <summary>
      /// The version an assembly carries, the last line of package.info, else none.
      /// </summary>
      private static string GetVersion(string file)
      {
         if (Path.GetFileName(file) == "package.info")
            return File.ReadAllLines(file).LastOrDefault();
         try
         {
            return AssemblyName.GetAssemblyName(file).Version.ToString();
         }
         catch (BadImageFormatException)
         {
            // Not an assembly.
            return null;
         }
      }
   }
}
