/*
 * A client-list menu action that shows the main addresses of the selected clients on a map. One
 * distinct address opens a place search, and several open a multi-stop map.
 */
using Zalledor.UI;
using Zalledor.UI.Menu;
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.Logic;
using GoogleMapsPlugin.UI.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using FenraNix.Sql;
using FenraNix.UI;

namespace GoogleMapsPlugin.UI.Menu_Actions
{
    [DisplayName("Pokaż lokalizację klientów")]
    [Export("CListaKlientowP", typeof(MenuAction))]
    public class ClientShowPlaceMA : MenuAction
    {
        public override void Execute(IMenuContext context)
        {
            if (context.List.SelectedRecords == null)
                return;
            var ids = context.List.SelectedRecords.Select(x => x.ID).ToList();
            // An empty selection stops here, before any address is looked up.
            if (ids.Count < 1)
                return;
            // Addresses are merged case-insensitively, so two clients at one address count once
            // when MapVM chooses between the place view and the multi-place view.
            MapsURL url = new MapsURL(ids, eAdressType.ClientMain);
            var mapModel = new MapVM(url, eMapType.Places);
            var frame = AllarenUIManager.CreateDynamicWindow(mapModel);
            frame.ShowDialog();
        }
        public override MenuActionPath GetPath(IMenuContext context)
        => new MenuActionPath(
                new MenuActionPathItem("MapyGoogle", "Mapy Google")
            );
    }


}
