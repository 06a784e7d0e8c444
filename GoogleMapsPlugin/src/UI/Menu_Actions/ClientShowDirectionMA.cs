/*
 * A client-list menu action that builds a driving route through the main addresses of the selected
 * clients and shows it. When the settings ask for a start address, it opens the start-address
 * prompt instead.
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

namespace GoogleMapsPlugin.UI.Menu_Actions
{
    [DisplayName("Wyznacz trasę do klientów")]
    [Export("CListaKlientowP", typeof(MenuAction))]
    public class ClientShowDirectionMA : MenuAction
    {
        public override void Execute(IMenuContext context)
        {
            if (context.List.SelectedRecords == null)
                return;
            var ids = context.List.SelectedRecords.Select(x => x.ID).ToList();
            //get url
            MapsURL url = new MapsURL(ids, eAdressType.ClientMain);
            // MapVM reads the route URL in its constructor, so the client lookups and URL limit
            // checks run here even when the prompt then replaces this model.
            var dialogModel = new MapVM(url, eMapType.Direction) as object;
            
            // The prompt receives only the IDs and rebuilds MapsURL after the user enters an
            // address.
            if (PluginSettings.MainSettings.GetOriginAdress)
                dialogModel = new ChooseOriginAdressVM(ids, eAdressType.ClientMain);


            var frame = AllarenUIManager.CreateDynamicWindow(dialogModel);
            frame.ShowDialog();
        }

        public override MenuActionPath GetPath(IMenuContext context)
            => new MenuActionPath(
                new MenuActionPathItem("MapyGoogle", "Mapy Google")
            );
    }
}
