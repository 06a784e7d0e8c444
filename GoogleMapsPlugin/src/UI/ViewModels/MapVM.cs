/*
 * The view model of the map window, which shows a URL in an embedded web view. It is built either
 * from a ready URL or from a MapsURL, picking the place, multi-place, route or round-route URL by
 * map type and settings. On showing, it may display a one-time hint and then records the hint
 * version.
 */
using Zalledor.UI;
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.Models;
using GoogleMapsPlugin.Logic;
using System;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace GoogleMapsPlugin.UI.ViewModels
{
    [UIWindowLayout(Width = 1024, Height = 768, MinWidth = 1024, MinHeight = 768)]
    [UIWindowEvents]
    public class MapVM
    {
        /// <summary>
        /// Adres URL
        /// </summary>
        [UILayout(layoutPercentHeight: 24)]
        [UIWebSource(type: UIWebSourceType.Url)]
        public string Url { get; private set; }
        private void ShowInfo()
        {
            // A null settings model makes the comparison false, so the hint appears only when a
            // stored version is below 1. Version 1 is then saved on every showing.
            if (PluginSettings.MapDialogVersion?.Version < 1)
                UIManager.ShowMessageAsync(this, UIMessageType.Information, "W celu przejścia do mapy kliknij 'Odrzuć wszystko'");
            PluginSettings.MapDialogVersion = new MapDialogInfoVersionModel() { Version = 1 };
        }
        public void OnShowing() => ShowInfo();
        public string DialogName { get; private set; } = "Mapa";

        /// <summary>
        /// Domyślny kontruktor
        /// </summary>
        /// <param name="url">Adres URL</param>
        /// <param name="dialogName">Nazwa ramki</param>
        public MapVM(string url, string dialogName = null)
        {
            Url = url;
            if(!string.IsNullOrEmpty(dialogName))
                DialogName = dialogName;
        }
        public MapVM(MapsURL model, eMapType mapType)
        {
            string url = null;
            if (mapType == eMapType.Places)
            {
                DialogName = "Lokalizacja klientów";
                url = model.PlaceURL;
                // More than one distinct address switches to the multi-place URL; for example, two
                // clients at different addresses.
                if (model.AdresesCount > 1) // jest wiele lokalizacji
                    url = model.MultiplePalcesURL;
            }
            if (mapType == eMapType.Direction)
            {
                DialogName = "Trasa";
                url = model.DirectionURL;
                // With Powrotna the route ends back at the origin, and every address, the last one
                // included, becomes a waypoint.
                if (PluginSettings.MainSettings.DirectionType == eDirectionType.Powrotna)
                    url = model.DirectionCricleURL;
            }
            Url = url;
        }
        public override string ToString() => DialogName;
    }
}
