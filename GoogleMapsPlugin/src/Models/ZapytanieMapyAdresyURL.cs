/*
 * A plain holder pairing a list of integer IDs with an eAdressType value.
 */
using GoogleMapsPlugin.Enum;
using System.Collections.Generic;

namespace GoogleMapsPlugin.Models
{
    public class ZapytanieMapyAdresyURL
    {
        public List<int> ListaIdObiektu { get; set; }
        public eAdressType TypObiektu { get; set; }
    }
}
