/*
 * A plain holder of four string properties, with no behaviour of its own.
 */
namespace GoogleMapsPlugin.Models
{
    public class MapyAdresyURL
    {
        public string PunktLokalizacja { get; set; }
        public string PunktWieleLokalizacja { get; set; }
        public string Trasa { get; set; }
        public string TrasaOkrag { get; set; }
    }
}
