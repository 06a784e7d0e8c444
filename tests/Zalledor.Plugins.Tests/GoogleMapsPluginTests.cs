/*
 * Checks the Google Maps plugin's links through its API URL and its map window, using clients
 * stored in the shared plugins database. The company's own address is the route origin. A client
 * is given either by district, town, street and number, or by its coordinates, and the routes list
 * the points in the order of the requested ids.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMapsPlugin;
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.Logic;
using GoogleMapsPlugin.Models;
using GoogleMapsPlugin.UI.ViewModels;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Logic;
using Zalledor.UI.Menu;

namespace Zalledor.Plugins.Tests
{
    [Collection("Plugins database")]
    public class GoogleMapsPluginTests
    {
        [Fact]
        public void MapAndRouteToClients_FromTheApiAndTheMapWindow_FollowTheSettings()
        {
            // Exactly these two menu action types are exported under the client list's name.
            Assert.Equal(new[] { "ClientShowDirectionMA", "ClientShowPlaceMA" },
                ApplicationComponentManager.GetExports<MenuAction>("CListaKlientowP").Select(x => x.ValueType.Name).OrderBy(x => x));
            // The company row updated here supplies the origin of the routes the API returns.
            DbManager.ExecuteNonQuery("UPDATE tb_firma SET fm_miejscowosc = {0}, fm_adres = {1} WHERE fm_index = 1", "Tarnów", "Rynek 1");
            var powiat = DbManager.ExecuteScalar<int>("INSERT INTO tb_powiat (pw_nazwa) VALUES ({0}) RETURNING pw_id", "krakowski");
            var a = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_powiat, k_miejscowosc, k_ulica, k_nrdomu) VALUES ({0}, {1}, {2}, {3}) RETURNING k_idklienta", powiat, "Kraków", "Długa", "5");
            var b = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_powiat, k_geox, k_geoy) VALUES ({0}, 50.06, 19.94) RETURNING k_idklienta", powiat);

            var urls = (MapyAdresyURL)ControllerService.Call("/Plugin/Google/Maps/GoogleURL", new ZapytanieMapyAdresyURL { ListaIdObiektu = new List<int> { a, b }, TypObiektu = eAdressType.ClientMain });
            // The place link shows only the first client, with its address parts upper-cased and
            // joined by plus signs.
            Assert.Equal("https://www.google.com/maps/search/?api=1&query=KRAKOWSKI+KRAKÓW+DŁUGA+5", urls.PunktLokalizacja);
            // The one-way route ends at the last point, here given as coordinates, with the
            // earlier points as waypoints. The round route starts and ends at the company and
            // lists all points as waypoints, separated by an encoded bar.
            Assert.Equal("https://www.google.com/maps/dir/?api=1&origin=Tarnów+Rynek+1&destination=50.06,19.94&travelmode=driving&waypoints=KRAKOWSKI+KRAKÓW+DŁUGA+5", urls.Trasa);
            Assert.Equal("https://www.google.com/maps/dir/?api=1&origin=Tarnów+Rynek+1&destination=Tarnów+Rynek+1&travelmode=driving&waypoints=KRAKOWSKI+KRAKÓW+DŁUGA+5%7C50.06,19.94", urls.TrasaOkrag);

            PluginSettings.MainSettings = new SettingsVM { DirectionType = eDirectionType.Powrotna };
            // With the settings asking for a return route, the map window builds the round route
            // from the origin passed in instead of the company's address.
            var map = new MapVM(new MapsURL(new List<int> { a, b }, eAdressType.ClientMain, "Kielce Sienkiewicza 1"), eMapType.Direction);
            Assert.Equal("https://www.google.com/maps/dir/?api=1&origin=Kielce+Sienkiewicza+1&destination=Kielce+Sienkiewicza+1&travelmode=driving&waypoints=KRAKOWSKI+KRAKÓW+DŁUGA+5%7C50.06,19.94", map.Url);
        }

        [Fact]
        public void AnAddressWithAnAmpersand_StaysOneAddressInTheUrl()
        {
            var powiat = DbManager.ExecuteScalar<int>("INSERT INTO tb_powiat (pw_nazwa) VALUES ({0}) RETURNING pw_id", "opolski");
            var a = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_powiat, k_miejscowosc, k_ulica, k_nrdomu) VALUES ({0}, {1}, {2}, {3}) RETURNING k_idklienta", powiat, "Opole", "Krakowska", "3&5");

            var urls = (MapyAdresyURL)ControllerService.Call("/Plugin/Google/Maps/GoogleURL", new ZapytanieMapyAdresyURL { ListaIdObiektu = new List<int> { a }, TypObiektu = eAdressType.ClientMain });
            // The ampersand is encoded as %26, so it stays inside the query value instead of
            // starting a new parameter.
            Assert.Equal("https://www.google.com/maps/search/?api=1&query=OPOLSKI+OPOLE+KRAKOWSKA+3%265", urls.PunktLokalizacja);
        }

        [Fact]
        public void ElevenAddresses_TheApiGivesTheLinksThatFit_WithoutTheCircleRoute()
        {
            // As i goes from 1 to 11, the latitudes run from 50.01 to 50.11 in steps of 0.01.
            var ids = Enumerable.Range(1, 11).Select(i => DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_geox, k_geoy) VALUES ({0}, 19.5) RETURNING k_idklienta", 50m + i / 100m)).ToList();

            var urls = (MapyAdresyURL)ControllerService.Call("/Plugin/Google/Maps/GoogleURL", new ZapytanieMapyAdresyURL { ListaIdObiektu = ids, TypObiektu = eAdressType.ClientMain });
            // The one-way route is still given: the eleventh point is the destination and the
            // first ten are waypoints, with the tenth written as 50.1. The round route, which
            // would need all eleven as waypoints, is null.
            Assert.EndsWith("&destination=50.11,19.5&travelmode=driving&waypoints=50.01,19.5%7C50.02,19.5%7C50.03,19.5%7C50.04,19.5%7C50.05,19.5%7C50.06,19.5%7C50.07,19.5%7C50.08,19.5%7C50.09,19.5%7C50.1,19.5", urls.Trasa);
            Assert.Null(urls.TrasaOkrag);
        }
    }

    /// <summary>
    /// Gives every test class marked with this collection name one shared PluginsDatabaseFixture,
    /// and xUnit runs the classes of one collection one after another.
    /// </summary>
    [CollectionDefinition("Plugins database")]
    public class PluginsDatabaseCollection : ICollectionFixture<PluginsDatabaseFixture>
    {
    }
}
