using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.DB.Repositories;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zalledor;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using GoogleMapsPlugin.Models;

namespace GoogleMapsPlugin.Logic
{
    /// <summary>
    /// Obsługuje tworzenie Url'a do Map Google Maps
    /// </summary>
    public class MapsURL
    {
        /// <summary>
        /// Podstawowy adres do Map Google
        /// </summary>
        public readonly string baseAdress = "https://www.google.com/maps/";
        /// <summary>
        /// This is the URL-encoded form of '|', the separator between waypoints.
        /// </summary>
        private string waypointSeparator = "%7C";
        private string _originAdress = null;
        /// <summary>
        /// Adres startowy
        /// </summary>
        private string OriginAdress
        {
            get
            {
                return _originAdress;
            }
            set
            {
                // An empty value selects the company address. Spaces become '+' and '%', '&', '#'
                // and '+' are escaped so the value can go straight into the query string, e.g.
                // "Main St 5" gives "Main+St+5".
                if (string.IsNullOrEmpty(value))
                    _originAdress = GetCompanyAdress();
                else
                    _originAdress = JoinAdress(new List<string> { value });
            }
        }
        /// <summary>
        /// Surowy Adres do Map Google.
        /// </summary>
        private List<string> AdresesRaw { get; set; } = new List<string>();
        /// <summary>
        /// Liczba adresów
        /// </summary>
        public int AdresesCount { get => AdresesRaw.Count(); }
        /// <summary>
        /// Url do lokalizacji jednego  punktu (obiektu)
        /// </summary>
        public string PlaceURL
        {
            get => GetSearchPlaceURL();
        }
        /// <summary>
        /// Url do wielu obiektów (lokalizacji, place).
        /// </summary>
        public string MultiplePalcesURL
        {
            get => GetDirectionsURL(false, false);
        }
        /// <summary>
        /// Url do trasy (direction) czyli wszysktie punkty prowadzą do celu - ostatniego.
        /// </summary>
        public string DirectionURL
        {
            get => GetDirectionsURL(true, false);
        }
        /// <summary>
        /// Url do trasy (direction) czyli wszysktie punkty prowadzą do startu.
        /// </summary>
        public string DirectionCricleURL
        {
            get => GetDirectionsURL(true, true);
        }
        /// <summary>
        /// Dodaje unikalne adresy
        /// </summary>
        private void AdressAddDistinct(string adress)
        {
            // Upper-casing makes the duplicate check case-insensitive. Stored addresses are
            // therefore upper case, e.g. "Kraków" and "KRAKÓW" count once.
            string adressToCheck = adress.ToUpper();
            if (!AdresesRaw.Contains(adressToCheck))
                AdresesRaw.Add(adressToCheck);
        }
        private void CheckUrlLength(string url)
        {
            // Each URL is limited to 2048 characters. A longer one throws instead of being shown.
            if (url.Length > 2048)
                throw new Exception("Maksymalna długość zapytania to 2048 znaków!");
        }
        /// <summary>
        /// Łączy adres, usuwa spacje, dodaje separator.
        /// </summary>
        private string JoinAdress(List<string> adressElems, string separator = "+")
        {
            // Empty parts are dropped, so a missing flat number leaves no doubled separator. For
            // example, "Main", "Long St", "5" and "" give "Main+Long+St+5".
            List<string> modyfikedAdress = adressElems
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(y => y.Replace("%", "%25").Replace("&", "%26").Replace("#", "%23").Replace("+", "%2B").Replace(" ", "+")).ToList();
            return string.Join(separator, modyfikedAdress);
        }
        /// <summary>
        /// Pobiera adres firmy
        /// </summary>
        private string GetCompanyAdress()
        {
            var companyDT = (DTFirma)DTManager.Default.GetDT<IFirma>(AllarenAppContext.CompanyID);
            List<string> modyfikedAdress = new List<string>() { companyDT.Record.Miejscowosc, companyDT.Record.Adres };
            return JoinAdress(modyfikedAdress);
        }
        /// <summary>
        /// Pobiera adres klienta
        /// </summary>
        private string GetClientAdress(int clientID)
        {
            var clientDT = (DTKlient)DTManager.Default.GetDT<IKlient>(clientID);
            if (clientDT == null)                
                throw new Exception($"Brak klienta ID: {clientID}");
            var client = clientDT.Record;
            // Coordinates take priority over the text address, and are used only when both are
            // nonzero. InvariantCulture keeps the '.' decimal point, e.g. "50.06,19.94".
            if (client.Geox != 0 && client.Geoy != 0) // jak mamy koordynaty do zwróć je 
            {
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", client.Geox, client.Geoy);
            }
            List<string> modyfikedAdress = new List<string>()
            {
                client.AdresPowiat.Nazwa,
                client.AdresMiejscowosc,
                client.AdresUlica,
                client.AdresNrDomu,
                client.AdresNrLokalu
            };
            return JoinAdress(modyfikedAdress);
        }
        /// <summary>
        /// Pobiera adres korespondencyjny klienta
        /// </summary>
        /// <param name="clientID">Id klienta</param>
        private string GetClientAdressCorrespondence(int clientID)
        {
            var clientDT = (DTKlient)DTManager.Default.GetDT<IKlient>(clientID);
            if (clientDT == null)
                throw new Exception($"Brak klienta ID: {clientID}");
            var client = clientDT.Record;
            // Unlike the main address, the region is looked up by id here.
            var adressCorrespondenceCountry = ((DTPowiat)DTManager.Default.GetDT<IPowiat>(client.AdresKorespondencjiPowiat)).Record.Nazwa;
            List<string> modyfikedAdress = new List<string>()
            {
                adressCorrespondenceCountry,
                client.AdresKorespondencjiMiejscowosc,
                client.AdresKorespondencjiUlica,
                client.AdresKorespondencjiNrDomu,
                client.AdresKorespondencjiNrLokalu
            };
            return JoinAdress(modyfikedAdress);
        }
        /// <summary>
        /// Pobiera adres korespondencyjny dokumentu
        /// </summary>
        /// <param name="documentID">Id dokumentu</param>
        private string GetDocumentAdress(int documentID)
        {
            var AdressCorrespondence = DocumentRepository.GetCorrespondenceAdress(documentID);
            if (AdressCorrespondence == null)
                throw new Exception($"Brak adresu korespondencyjnego dla dokumentu ID: {documentID}");
            // The region is optional. It is null when CountryID is below 1 and is then dropped by
            // JoinAdress.
            var adressCorrespondenceCountry = AdressCorrespondence.Country?.Record?.Nazwa;
            List<string> modyfikedAdress = new List<string>()
            {
                adressCorrespondenceCountry,
                AdressCorrespondence.City,
                AdressCorrespondence.Street
            };
            return JoinAdress(modyfikedAdress);
        }
        /// <summary>
        /// Dla wyoboru lokalizacji punktu na mapie (place).
        /// </summary>
        private string GetSearchPlaceURL()
        {
            // Only the first address is used. Callers choose this URL only when there is one
            // address.
            string adress = AdresesRaw.FirstOrDefault();//pierwszy element to nasza lokalizacja
            string url = baseAdress + "search/?api=1&query=" + adress;
            CheckUrlLength(url);
            return url;
        }
        /// <summary>
        /// Metoda służąca do załadowania informacji o punktach pośrednich (waypoints).
        /// </summary>
        private string GetWaypoints(List<string> adresses)
        {
            if (adresses.Count < 1)
                return null;
            // More than 10 waypoints throws. In a circle route every address is a waypoint, so at
            // most 10 addresses fit. In a one-way route the last address is the destination, so 11
            // fit.
            if (adresses.Count > 10)
                throw new Exception("Maksymalna liczba punktów pośrednich to 10!");
            // Returns null for no waypoints, which interpolates as an empty string, so the
            // parameter is omitted.
            return "&waypoints=" + string.Join(waypointSeparator, adresses.Where(x => !string.IsNullOrEmpty(x)));
        }
        /// <summary>
        /// Metoda służąca do wyznaczania trasy.
        /// </summary>
        /// <param name="withDestination">Czy mam wyznaczyć adres docelowy.</param>
        /// <param name="isCircle">Czy trasa wraca do adresu startowego.</param>
        private string GetDirectionsURL(bool withDestination = true, bool isCircle = false)
        {
            string url = baseAdress + "dir/?api=1";
            if (withDestination)
            {
                // In a one-way route the last address is the destination and the rest are
                // waypoints. Three addresses A, B and C give waypoints A|B and destination C.
                string destinationAdress = AdresesRaw.Last();
                string waypointsAdress = GetWaypoints(AdresesRaw.Take(AdresesRaw.Count - 1).ToList());
                // In a circle route all addresses become waypoints and the route ends back at the
                // start.
                if(isCircle)
                {
                    destinationAdress = OriginAdress;
                    waypointsAdress = GetWaypoints(AdresesRaw);
                }
                url += $"&origin={OriginAdress}&destination={destinationAdress}&travelmode=driving{waypointsAdress}";
            }
            else
            {
                // With no start address, the first place is the origin and the rest are waypoints.
                // No destination is given.
                url += $"&origin={AdresesRaw.First()}&travelmode=driving{GetWaypoints(AdresesRaw.Skip(1).ToList())}";
            }
            CheckUrlLength(url);
            return url;
        }
        /// <summary>
        /// Konstruktor Url'a do Map Google Maps.
        /// </summary>
        /// <param name="objectIDs">Id obiektów.</param>
        /// <param name="adressType">Typ adresu w zależności od wskazanego dajemy odpowiedni text korespondencyjny.</param>
        /// <param name="originAdress">Adres startowy.</param>
        public MapsURL(List<int> objectIDs, eAdressType adressType, string originAdress = null)
        {
            // This must be set before the loop, since the setter may query the company address
            // whatever the selection holds.
            OriginAdress = originAdress;
            // A missing client or document address throws here and aborts the whole URL. Order is
            // kept, and it decides the waypoint order and the last stop.
            foreach (var itemID in objectIDs)
            {
                switch (adressType)
                {
                    case eAdressType.ClientMain:
                        AdressAddDistinct(GetClientAdress(itemID));
                        break;
                    case eAdressType.ClientCorrespondence:
                        AdressAddDistinct(GetClientAdressCorrespondence(itemID));
                        break;

                    case eAdressType.Document:
                        AdressAddDistinct(GetDocumentAdress(itemID));
                        break;
                }
            }
        }
    }
}
