/*
 * Adds a map action to order lists and transaction item lists. It turns the selected records into
 * document ids, builds a MapsURL of document addresses from them and opens a modal window showing
 * those places. Item selections are first resolved to their parent documents through DTManager.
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
    /// <summary>
    /// The three Export contracts match the three DataType values checked in Execute, so any other
    /// list type falls through to the final return.
    /// </summary>
    [DisplayName("Pokaż lokalizację klientów")]
    [Export("CListaTransakcjiCommonD", typeof(MenuAction))]
    [Export("CListaPZamowienD", typeof(MenuAction))]
    [Export("CListaZamowienD", typeof(MenuAction))]
    public class DocumentShowPlaceMA : MenuAction
    {
        /// <summary>
        /// Same id mapping as the direction action, but it shows the places instead of a route.
        /// </summary>
        public override void Execute(IMenuContext context)
        {
            if (context.List?.SelectedRecords == null) return;
            List<int> ids = new List<int>();
            if (context.List?.DataType == eDataType.CListaPZamowienD || context.List?.DataType == eDataType.CListaZamowienD)
                ids = context.List.SelectedRecords.Select(x => x.ID).ToList();
            //dla pozycji
            else if (context.List?.DataType == eDataType.CListaTransakcjiCommonD)
            {
                int[] translemIds = context.List.SelectedRecords.Select(x => x.ID).ToArray();
                // Loads the item records for the selected ids so each one can report the document
                // it belongs to.
                var telems = DTManager.Default.GetDTListByType<DTTranselem>(translemIds);
                // Items from the same document give repeated ids here, since no deduplication
                // happens at this step.
                ids = telems.Select(x => x.Record.DokumentID).ToList();
            }
            else return;
            // Stops before building a URL when the selection maps to no documents.
            if(ids.Count < 1) return;
            MapsURL url = new MapsURL(ids, eAdressType.Document);
            // The Places map type shows markers, while the direction action passes the same kind
            // of URL with Direction.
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
