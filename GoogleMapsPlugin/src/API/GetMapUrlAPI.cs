/*
 * Builds map links for a list of object ids and an object type. It passes them to MapsURL and
 * copies the place, multiple-place and route links into the response. The circular-route link is
 * read on its own, so a failure there leaves that field unset while the other links are still
 * returned.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Zalledor.Logic.Attributes;
using Zalledor.Logic.Controllers;
using GoogleMapsPlugin.Logic;
using GoogleMapsPlugin.Models;

namespace GoogleMapsPlugin.API
{
     [DisplayName("GoogleURL")]
     [Export(typeof(IController))]
     [ApiLevel(Zalledor.Logic.ApiLevel.User)]
     [ApiSecurityLevel(Zalledor.Logic.ApiSecurityLevel.Eskalation)]
     [ControllerUrl("/Plugin/Google/Maps")]
     public class GetMapUrlAPI : IController
     {
          public MapyAdresyURL GoogleURL(ZapytanieMapyAdresyURL input)
          {
               MapsURL mapsURL = new MapsURL(input.ListaIdObiektu, input.TypObiektu, null);

               MapyAdresyURL result = new MapyAdresyURL
               {
                    PunktLokalizacja = mapsURL.PlaceURL,
                    PunktWieleLokalizacja = mapsURL.MultiplePalcesURL,
                    Trasa = mapsURL.DirectionURL
               };
               // This is assigned after the initializer so that an exception from this property
               // cannot discard the links already gathered.
               try
               {
                    result.TrasaOkrag = mapsURL.DirectionCricleURL;
               }
               catch (System.Exception)
               {
                    // The circle route cannot be built for this selection; the other links are still returned.
               }
               return result;
          }
     }
}
