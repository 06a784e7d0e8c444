/*
 * Checks the car-leasing posting plugin through the host's exports. It covers the posting
 * processor on stub documents, the settings link and its dialog, and the diagnostic migrate
 * command that copies old custom field values onto a goods row's leasing fields. Car inserts a
 * goods row with the given leasing flags, type, value and two accounts; by default both flags are
 * false, the numbers are zero and the accounts are empty.
 */
using System.Collections.Generic;
using System.Linq;
using SamochodyLeasingKsiegowanieKHPlugin;
using SamochodyLeasingKsiegowanieKHPlugin.Controllers;
using SamochodyLeasingKsiegowanieKHPlugin.VM;
using Xunit;
using static Zalledor.ApplicationComponentManager;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using Zalledor.Services.Diagnostics.Commands;
using Zalledor.Services.Settings.Interfaces;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;

namespace Zalledor.Plugins.Tests
{
    [Collection("Plugins database")]
    public class LeasingTests
    {
        /// <summary>
        /// The values are pasted into the SQL as they stand, in the order of the column list, so
        /// callers pass SQL literals with strings quoted.
        /// </summary>
        private static int Car(string values = "false,false,0,0,'',''") => DbManager.ExecuteScalar<int>("INSERT INTO tg_towary (_ttw_leassamos, _ttw_leassamos_prv, ttw_leassamos_typ, ttw_wartosc_leasingu, ttw_kontokh1, ttw_kontokh2) VALUES (" + values + ") RETURNING ttw_idtowaru");

        [Fact]
        public void Posting_SplitsACarCostIntoDeductibleAndNot()
        {
            PluginSettings.PluginSetting = new SettingsVM();
            var car = new Fake { TowarID = Car("true,true,1,300000,'A','B'"), WartoscNettoWalutaDok = 1000, WartoscVatWalutaDok = 230 };
            // The second item keeps the default flags and adds no line; both expected lines use
            // the car's accounts.
            GetExports<IKHWzorzecPozycjaProcessor<IDokument>>().Single(x => x.ValueType.Name == "SamochodyLeasing").Instance
                .ProcessIt(out List<IOutZapisElem> lines, new Fake { Items = new[] { car, new Fake { TowarID = Car() } } });
            // Net 1000 and VAT 230 with a car value of 300000 give 557.50 on each account, 1115 in
            // all; each description begins with the stub's document number.
            Assert.Equal(new[] { ("A", 557.50m, "FA/1 Koszt KUP"), ("B", 557.50m, "FA/1 Koszt NKUP") }, lines.Select(x => (x.KontoWn, x.WartoscPLN, x.Opis)));
        }

        [Fact]
        public void Settings_LinkToTheirDialog_AndApplyStoresThem()
        {
            // Fill flattens the settings tree, so the plugin's link appears as group path, caption
            // and URL in one string.
            Assert.Contains("Księga Handlowa/Księgowanie - Samochody osobowe=allaren://dialog/26EB1373-9BCB-4377-9374-5B3F888C05D4", SettingsTree.Fill());
            Assert.Single(GetExports<ILegacyModeDialog>("26EB1373-9BCB-4377-9374-5B3F888C05D4"));
            new SettingController().Apply(new SettingsVM { Limit = 100000 });
            Assert.Equal(100000m, PluginSettings.PluginSetting.Limit);
        }

        [Fact]
        public void TerminalMigrate_CopiesOldCustomFields()
        {
            var car = Car();
            // Adds three columns to the custom field table with a row for the car, and declares
            // codes L, P and V on those columns for goods; {0} is the goods data type and {1} is
            // the car id.
            DbManager.ExecuteNonQuery("ALTER TABLE mvv.tg_towary_mv ADD mv_l boolean, ADD mv_p boolean, ADD mv_v numeric; INSERT INTO mvv.tg_towary_mv VALUES ({1}, true, true, 9); "
                + "INSERT INTO mv.ts_multivals (mvs_nzmiennej, mvs_kolumna, mvs_datatypefor, mvs_inputtype) VALUES ('L', 'mv_l', {0}, 6), ('P', 'mv_p', {0}, 6), ('V', 'mv_v', {0}, 1)", (int)Internal.Enums.eDataType.TW, car);
#pragma warning disable CS0618
            PluginSettings.PluginSetting = new SettingsVM { ExtraFieldBoolCode = "L", ExtraFieldisVatCode = "P", ExtraFieldValueCode = "V" };
#pragma warning restore CS0618
            var command = GetExports<DiagnosticCommand>().Single(x => x.ValueType.Name == "ScenarioCommands").Instance;
            Assert.Equal("Zaktualizowano: 1 rekordów", command.Run("migrate"));
            var towar = DTManager.Default.GetDTByType<DTTowary>(car).Record;
            // The two flags and the value now sit on the car's own fields.
            Assert.Equal((true, true, 9m), (towar.CzyLeasingSamOs, towar.CzyLeasingSamOsPrywatneUzytkowanie, towar.WartoscLeasingu));
        }

        [Fact]
        public void Posting_ACarCheaperThanTheLimitIsWhollyDeductible()
        {
            PluginSettings.PluginSetting = new SettingsVM();
            var car = new Fake { TowarID = Car("true,false,1,100000,'A','B'"), WartoscNettoWalutaDok = 1000 };
            GetExports<IKHWzorzecPozycjaProcessor<IDokument>>().Single(x => x.ValueType.Name == "SamochodyLeasing").Instance
                .ProcessIt(out List<IOutZapisElem> lines, new Fake { Items = new[] { car } });
            // With a car value of 100000 and no VAT, the whole 1000 goes to the first account and
            // 0 to the second.
            Assert.Equal(new[] { ("A", 1000m), ("B", 0m) }, lines.Select(x => (x.KontoWn, x.WartoscPLN)));
        }

        [Fact]
        public void TerminalMigrate_CodesNoLongerDeclaredMigrateNothing()
        {
#pragma warning disable CS0618
            PluginSettings.PluginSetting = new SettingsVM { ExtraFieldBoolCode = "StaryL", ExtraFieldisVatCode = "StaryP", ExtraFieldValueCode = "StaryV" };
#pragma warning restore CS0618
            var command = GetExports<DiagnosticCommand>().Single(x => x.ValueType.Name == "ScenarioCommands").Instance;
            // Codes with no declared field leave no records to update.
            Assert.Equal("Zaktualizowano: 0 rekordów", command.Run("migrate"));
        }

        /// <summary>
        /// One stub serves as both the document and its items: Items is returned as the document's
        /// items, and PelnyNumer gives the number used in descriptions.
        /// </summary>
        private sealed class Fake : IDokument, ITranselem
        {
            public Fake[] Items;
            public int TowarID { get; set; } public decimal WartoscNettoWalutaDok { get; set; } public decimal WartoscVatWalutaDok { get; set; }
            public int ID => 1; public RecordTID TID => null; public string PelnyNumer => "FA/1"; public IEnumerable<ITranselem> TranselemyDlaDokument => Items;
            public string Nazwa => null; public IDokument Dokument => null; public IPartia Partia => null; public ITranselem Skojlog => null;
            public IEnumerable<ITranselem> TranselemyDlaSkojlog => null; public IEnumerable<IRuchFifo> RuchyFifoDlaPozycjaDokumentu => null;
        }
    }

    /// <summary>
    /// Collects what settings providers add into a flat list of strings of the form
    /// group/subgroup/caption=url.
    /// </summary>
    internal sealed class SettingsTree : ISettingsContextGroupModel
    {
        private string m_path;
        private List<string> m_links = new List<string>();

        public static List<string> Fill()
        {
            var tree = new SettingsTree();
            foreach (var provider in GetExports<ICustomSettingsProvider>())
                provider.Instance.Fill(tree);
            return tree.m_links;
        }

        /// <summary>
        /// A group is a new node whose path adds the caption after a slash and which shares the
        /// root's list, so links added at any depth land in one list; the root's path is null, so a
        /// first-level group's path is just its caption.
        /// </summary>
        public ISettingsContextGroupModel GetOrAddGroup(string caption) => new SettingsTree { m_path = m_path == null ? caption : m_path + "/" + caption, m_links = m_links };
        public void AddLink(string caption, string url) => m_links.Add(m_path + "/" + caption + "=" + url);
    }
}
