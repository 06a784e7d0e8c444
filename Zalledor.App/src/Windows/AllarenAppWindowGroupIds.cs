/*
 * Fixed group ids that window definitions return from GroupId. The 28 values are static readonly
 * and created once at type initialisation. Guid equality is by value, so a definition's GroupId
 * can be compared with these fields directly.
 */
using System;

namespace Zalledor.App.Windows
{
    public static class AllarenAppWindowGroupIds
    {
        /// <summary>
        /// Returned by FavoriteWindowDefinition for every favorite, whatever group its wrapped
        /// definition has.
        /// </summary>
        public static readonly Guid MojeZakladki = new Guid("44F8B28E-16AC-407A-8E26-5E9AE5DE3141");
        public static readonly Guid Dokumenty = new Guid("2B18A8B8-F5CB-46CE-B655-EAC830F61A7C");
        public static readonly Guid Klienci = new Guid("59F7A202-DD6A-49B2-839C-EF8538787E5C");
        public static readonly Guid Magazyn = new Guid("C93FB899-930D-47CD-AEDE-7588710D3A30");
        public static readonly Guid Platnosci = new Guid("17C2D458-F809-4134-B074-CC6EF13D54E4");
        public static readonly Guid Kasa = new Guid("2789CFA0-2EBA-488C-AADD-ED200E24C405");
        public static readonly Guid Produkcja = new Guid("D7D58CD6-1233-45BC-8800-A0F982512D0D");
        public static readonly Guid KontrolaDostawy = new Guid("58F18BD9-36B9-449A-958D-7263DF17BF7C");
        public static readonly Guid Serwis = new Guid("2975089A-8394-4388-AAE2-3B626E8AD33F");
        public static readonly Guid Wynajem = new Guid("3286890A-8EE3-4B25-B485-0BDC07FA5CCC");
        public static readonly Guid Wydarzenia = new Guid("D600AE1B-3C22-41E9-B227-8D50D1BCE4DB");
        public static readonly Guid Bilety = new Guid("9FC17BC1-311B-48EA-9102-069863B1ADBB");
        public static readonly Guid Spedycja = new Guid("E85EEFB3-1851-4DBC-AEC5-CF11E29CBB52");
        public static readonly Guid Abonamenty = new Guid("860E3725-D89F-4B4C-A513-1CBB83831288");
        public static readonly Guid Crm = new Guid("4DF78FB9-ADD9-4C88-B04C-E5E1A7E2180E");
        public static readonly Guid ReklamacjeKj = new Guid("CA0CA1FE-1336-41BD-A2FF-E13FBE7BDF9C");
        public static readonly Guid Swiadectwa = new Guid("82D43702-8945-43F6-A886-DBADC8C9D48C");
        public static readonly Guid Kpo = new Guid("A04451E3-DFC6-45FA-A732-476DC0ABE5EB");
        public static readonly Guid Kpir = new Guid("BB86662A-D9B7-4648-B499-651F74DD1DC8");
        public static readonly Guid Analizy = new Guid("14B4DFE5-ABE3-4827-8E5C-688AD5AEA430");
        public static readonly Guid AnalizyPlatnosci = new Guid("E1EB2FCD-54FE-415D-9478-566662F3AC3A");
        public static readonly Guid AnalizyKsiegowosc = new Guid("3C6F421F-B549-4BAE-A93E-09F695EE63FF");
        public static readonly Guid KsiegaHandlowa = new Guid("4E75762B-11B1-43EA-B432-D57696FE1B0E");
        public static readonly Guid Controlling = new Guid("E09DFEA0-6D73-4CE4-A8A7-B08F374C93EC");
        public static readonly Guid RejestrVat = new Guid("7CAEEFF0-BCA5-4D9B-90AF-DEC6D9F07AE1");
        public static readonly Guid SrodkiTrwale = new Guid("F04A44A7-0208-4C6B-AB4C-935FFB01F24A");
        public static readonly Guid Pracownicy = new Guid("233177D5-7365-42EE-AC1D-0B7BC64470CD");
        /// <summary>
        /// MissingWindowDefinition uses none of these ids; it reports Guid.Empty.
        /// </summary>
        public static readonly Guid Inne = new Guid("1FA52CC9-1ACE-4490-ADBE-30B184060EFA");
    }
}
