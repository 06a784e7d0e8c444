/*
 * A menu action for two order lists and a document-item list that routes through the
 * correspondence addresses of the chosen documents. The order lists supply document IDs directly,
 * while rows of the item list are first mapped to each item's parent document. As with the client
 * route, the settings can make it ask for a start address first.
 */
using Zalledor.Data.DT;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using Zalledor.UI.Menu;
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.Logic;
using GoogleMapsPlugin.UI.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using FenraNix.UI;

namespace GoogleMapsPlugin.UI.Menu_Actions
{
    [DisplayName("Wyznacz trasę do klientów")]
    [Export("CListaTransakcjiCommonD", typeof(MenuAction))]
    [Export("CListaPZamowienD", typeof(MenuAction))]
    [Export("CListaZamowienD", typeof(MenuAction))]
    public class DocumentShowDirectionMA : MenuAction
    {
        public override void Execute(IMenuContext context)
        {
            // Both the list and its selection must exist before the list type is checked.
            if (context.List?.SelectedRecords == null) return;
            List<int> ids = new List<int>();
            //dla dokumentów
            if (context.List?.DataType == eDataType.CListaPZamowienD
                || context.List?.DataType == eDataType.CListaZamowienD
                )
                ids = context.List.SelectedRecords.Select(x => x.ID).ToList();
            //dla pozycji
            else if (context.List?.DataType == eDataType.CListaTransakcjiCommonD)
            {
                // Item rows carry item IDs, so each is loaded as a DTTranselem and replaced by its
                // DokumentID. Several items of one document give repeated IDs, and their identical
                // addresses are later merged by MapsURL.
                int[] translemIds = context.List.SelectedRecords.Select(x => x.ID).ToArray();
                var telems = DTManager.Default.GetDTListByType<DTTranselem>(translemIds);
                ids = telems.Select(x => x.Record.DokumentID).ToList();
            }
            else return;

            MapsURL url = new MapsURL(ids, eAdressType.Document);
            var dialogModel = new MapVM(url, eMapType.Direction) as object;
            if (PluginSettings.MainSettings.GetOriginAdress)
                dialogModel = new ChooseOriginAdressVM(ids, eAdressType.Document);

            var frame = AllarenUIManager.CreateDynamicWindow(dialogModel);
            frame.ShowDialog();
        }

        public override MenuActionPath GetPath(IMenuContext context)
                    => new MenuActionPath(
                        new MenuActionPathItem("MapyGoogle", "Mapy Google")
                    );

    }

}
