/*
 * Help-menu entry that downloads the change history for the running build as HTML from a web
 * service. It returns that text to ShowTextInFullViewCommandBase, which shows it.
 */
using System;
using System.Text;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.Standard;
using Zalledor.App.Resources;
using Zalledor.Data.DB;
using ELMEVEX.Net;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class ShowApplicationChangeLogCommand : ShowTextInFullViewCommandBase
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.ShowApplicationChangeLogCommand_Caption_Historia_zmian_w_programie;
      public override object Image => null;
      public override float Order => 1;

      protected override string GetText(out TextType textType)
      {
         textType = TextType.Html;

         // The build version string is URI-escaped because it is placed inside the query string.
         var url = $"https://info.vendor.example/changehistory?version={Uri.EscapeUriString(ApplicationInfo.AllarenBuildVersionString)}";

         // Outside the manufacturer database the request adds published=1 to the query.
         if (!DbManager.IsManufacturerDatabase)
            url += "&published=1";

         // TimeoutWebClient is built with 4000 and disposed after the download, and the reply is
         // decoded as UTF-8. No exception is caught here, so a failed download passes to the
         // caller.
         using (var client = new TimeoutWebClient(4000))
         {
            client.Encoding = Encoding.UTF8;
            return client.DownloadString(url);
         }
      }
   }
}
