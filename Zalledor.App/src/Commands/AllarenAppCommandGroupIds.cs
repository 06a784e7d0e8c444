/*
 * Fixed GUIDs that commands and groups share to place commands in ribbon, menu, tree and view
 * groups; a command names its group through GroupId, whose default Guid.Empty matches none of
 * these.
 */
using System;

namespace Zalledor.App.Commands
{
    /// <summary>
    /// Static readonly fields, because a Guid cannot be a const. Groups are matched by value, so
    /// changing any value here breaks the link to every command or group that uses the old one.
    /// </summary>
    public static class AllarenAppCommandGroupIds
    {
        // Ribbon
        public static readonly Guid Menu = new Guid("605F1059-6B0C-4898-AC64-BEC41674764B");
        public static readonly Guid Status = new Guid("783F561F-748C-4FAD-ACE7-AA5082ACB708");
        public static readonly Guid StatusGlowny = new Guid("783F561F-748C-4FAD-ACE1-115082ACB708");
        public static readonly Guid NaglowekZakladek = new Guid("0A93255C-D16D-4063-8DC2-2E24DF9F256C");
        public static readonly Guid SzybkiDostep = new Guid("1193255C-D16D-4063-8DC2-2E24DF9F256C");

        // Menu
        public static readonly Guid MenuDzialania = new Guid("2DB535D8-BCEA-41D5-B4EE-825292EE5197");
        public static readonly Guid MenuWymianaDanych = new Guid("FFEBF74C-60F3-4B89-8F94-F89C49F8FED4");
        public static readonly Guid MenuImport = new Guid("80F78398-97AA-4BC4-A988-552CA70717A2");
        public static readonly Guid MenuExport = new Guid("B10CAD30-E48F-4328-8F4B-C99FA1E2F509");

        /// <summary>
        /// A further cluster of menu group ids; only the values matter for matching, and the
        /// grouping by blank lines is for readability.
        /// </summary>
        public static readonly Guid MenuUstawienia = new Guid("5805E63E-2D02-4038-ACD0-10B60A808DE7");
        public static readonly Guid MenuUstawieniaGlowne = new Guid("2E9263E0-DA89-4561-909F-27D7E197481B");
        public static readonly Guid MenuUstawieniaWydruki = new Guid("CDB48854-7558-473E-BB55-F40B65520FF8");
        public static readonly Guid MenuUstawieniaOkresowe = new Guid("9C449166-E1AA-428F-8EDF-8BF8399C119D");

        public static readonly Guid MenuNarzedzia = new Guid("A396C38E-5E08-4D25-89C4-8689566B20C0");

        public static readonly Guid MenuKonto = new Guid("98509063-24E7-4359-8184-DCF105969ECC");
        public static readonly Guid MenuPomoc = new Guid("5429F034-4278-4F04-9FD9-7A6B265FBCE7");

        // Tree
        public static readonly Guid Program = new Guid("237D98A7-FED9-4C13-AB9D-82D166367AA4");
        /// <summary>
        /// Tree group ids, matched by value like the others.
        /// </summary>
        public static readonly Guid Podstawowe = new Guid("405117F6-DDBE-434D-93B6-386A598FEA01");
        public static readonly Guid Uprawnienia = new Guid("7D06F01A-37AB-43B6-89F0-30B59814A273");
        public static readonly Guid Komunikacja = new Guid("2EC2A828-7C9F-47B5-9EBC-974E608E2759");
        public static readonly Guid Czasozliczarka = new Guid("13F21E60-17D9-454D-B095-B6121AA8CD8F");
        public static readonly Guid Produkcja = new Guid("36E10FFA-9304-4AE0-9F21-5C4470C9AB7E");
        public static readonly Guid Mes = new Guid("9545A8EF-3BB1-4F3C-B283-DCC4D5BC11D7");
        public static readonly Guid Rcp = new Guid("A86B0180-F989-4E7D-9C2D-1243C063D666");
        public static readonly Guid Rozne = new Guid("DB2EAE96-B83A-45CB-B3FC-8C0A4E227AFD");
        public static readonly Guid Diagnostyka = new Guid("EF9730E1-5094-4553-A413-7F146E3429E1");
        public static readonly Guid Programisci = new Guid("94DF4312-A65A-4BB0-8C8F-B118B6898699");

        /// <summary>
        /// Further tree group ids, with the same by-value matching.
        /// </summary>
        public static readonly Guid Widok = new Guid("958D1AA8-520E-46D3-A80E-12C43CE521D2");
        public static readonly Guid WidokPulpit = new Guid("3B278C1B-3942-4D01-84F1-C44CE06FDFEB");
        public static readonly Guid WidokLista = new Guid("4C9F338C-30F4-4E4E-95BB-DB37360E3319");
        public static readonly Guid WidokMenu = new Guid("58108DC3-7B98-443C-A344-725B43EC51B4");

        // View
        public static readonly Guid Zakladka = new Guid("CAF97AED-8EF7-47B1-A628-28F2D8050488");
        /// <summary>
        /// View group ids.
        /// </summary>
        public static readonly Guid ZakladkaPodstawowe = new Guid("4F070A53-E127-4021-B246-F9142260596B");
        public static readonly Guid ZakladkaFunkcje = new Guid("018EA358-69E2-4ABC-B719-99314FB60A01");
        public static readonly Guid ZakladkaEksport = new Guid("D44529B6-4964-4E8D-A420-2DF84006D9FD");
    }
}
