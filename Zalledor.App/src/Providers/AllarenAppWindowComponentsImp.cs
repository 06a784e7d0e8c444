/*
 * Describes the navigation menus and menu groups offered to windows: two fixed menus, the main one
 * under the empty id and "MenuAnalizy", and groups built from every exported IAppWindowGroup,
 * which are found by a normalized id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ELMEVEX.App.Windows;
using Zalledor.ResourcesClasses;
using Zalledor.App.Resources;

namespace Zalledor.App.Providers
{
    [Export(typeof(AllarenAppWindowComponents))]
    internal class AllarenAppWindowComponentsImp : AllarenAppWindowComponents
    {
        protected override IList<AllarenAppWindowMenuInfo> GetMenusCore() =>
               new[]
               {
                    GetMenuCore(""),
                    GetMenuCore("MenuAnalizy"),
               };

        /// <summary>
        /// Any id other than the two known ones returns null rather than throwing.
        /// </summary>
        protected override AllarenAppWindowMenuInfo GetMenuCore(string menuId)
        {
            switch (menuId)
            {
                case "":
                    return new AllarenAppWindowMenuInfo("", ResourcesClasses.Names.Menu);

                case "MenuAnalizy":
                    return new AllarenAppWindowMenuInfo("MenuAnalizy", Resources.Names.AllarenAppWindowsProvider_CreateIdentities_Menu_Analizy);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Group ids use Guid format "N", which is 32 lowercase hex digits with no hyphens. The
        /// list is produced through AllarenCache under this type and method name with a ten-second
        /// span.
        /// </summary>
        protected override IList<AllarenAppWindowMenuGroupInfo> GetMenuGroupsCore() =>
            AllarenCache.GetValue(typeof(AllarenAppWindowComponentsImp), nameof(GetMenuGroupsCore), TimeSpan.FromSeconds(10), () =>
            Enumerable.ToList(
            Enumerable.Select(Enumerable.ToList(ApplicationComponentManager.GetExportInstances<IAppWindowGroup>()), x => new AllarenAppWindowMenuGroupInfo(x.Id.ToString("N"), x.Caption))
            )
            );
          
        protected override AllarenAppWindowMenuGroupInfo GetMenuGroupCore(string groupId)
        {
            // Brings a caller's id to the same "N" form, so an upper-case, hyphenated Guid string
            // still matches. groupId must not be null, and an unknown id yields null.
            groupId = groupId.ToLower().Replace("-", "");
            return GetMenuGroupsCore().FirstOrDefault(x => x.Id == groupId);
        }
    }
}
