/*
 * Runs complaint-plugin pieces against the shared plugins database. It covers attachments added
 * through the core attachment API and listed by a complaint item's view model, the record
 * browser's reloads and selection, the solution dialog fed from a configured dictionary, and
 * document rows built over a stub item. CoreControllers.Ensure runs first, so the core controllers
 * are in the host's catalog before ControllerService is asked for one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using ReklamacjePlugin.Models.Tables;
using ReklamacjePlugin.Settings;
using ReklamacjePlugin.UI.Controllers;
using ReklamacjePlugin.UI.VM;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.Logic;
using Zalledor.Logic.Controllers.Media;
using Zalledor.Logic.DTO;
using Zalledor.Logic.DTO.Media;
using Zalledor.UI;

namespace Zalledor.Plugins.Tests
{
    [Collection("Plugins database")]
    public class ComplaintsTests
    {
        [Fact]
        public void Attachments_ListedAndDeletedThroughTheApi()
        {
            CoreControllers.Ensure();
            // A fresh plan row gives the id that owns the attachments; the view model reads it
            // back through DTPlanZlecenia.
            var item = DbManager.ExecuteScalar<int>("INSERT INTO tg_planzlecen (pz_nazwa) VALUES ('x') RETURNING pz_id");
            var api = ControllerService.GetController<ICZalaczniki>();
            foreach (var name in new[] { "a.pdf", "b.jpg" })
                api.DodajPlik(new ZalacznikPlikNowyDTO { Nazwa = name, Wlasciciel = new TIDDTO { DataType = TypDanychRekordu.PozycjaReklamacji, ID = item }, Zawartosc = "AQID" });

            var vm = new ComplaintElementAttachmentsVM(DTManager.Default.GetDTByType<DTPlanZlecenia>(item));
            // Attachments come back in the order they were added, each with its extension taken
            // from the file name with the dot kept.
            Assert.Equal(new[] { ("a.pdf", ".pdf"), ("b.jpg", ".jpg") }, vm.Attachments.Select(x => (x.FileName, x.Ext)));
            Assert.Equal("AQID", api.Zawartosc(vm.Attachments[0].Id));
            vm.FocusedAttachment = vm.Attachments[0];
            vm.RemoveAttachment();
            Assert.Equal("b.jpg", Assert.Single(vm.Attachments).FileName);
        }

        [Fact]
        public void RecordBrowser_FiltersByClientAndTerm_AndOkPicksARow()
        {
            object last = null;
            var rows = new[] { new TableAttachment(new ZalacznikDTO { ID = 5 }), new TableAttachment(new ZalacznikDTO { ID = 9 }) };
            // The loader only records its latest arguments, so the assert below sees the call made
            // by the last property change.
            var browser = new RecordBrowserVM<TableAttachment, string>("vm", 7, (vm, client, from, to) => { last = (vm, client, from, to); return rows; }, true, true);
            browser.DateFrom = new DateTime(2026, 3, 10, 15, 0, 0);
            browser.DateTo = new DateTime(2026, 3, 20);
            browser.ClinetId = 8;
            // The from bound is one second before the start of DateFrom's day, with its time of
            // day dropped, and the to bound is the start of the day after DateTo; the client is
            // the one set last, 8, not the 7 given to the constructor.
            Assert.Equal(("vm", 8, new DateTime(2026, 3, 9, 23, 59, 59), new DateTime(2026, 3, 21)), last);

            browser.Instance = AllarenUIManager.CreateDynamicWindow(browser);
            browser.ItemsFocused = browser.Items[1];
            browser.Ok();
            // SelectedRecordId takes the ID of the focused row's attachment, which is 9 for the
            // second row.
            Assert.Equal(9, browser.SelectedRecordId);
        }

        [Fact]
        public void SetSolution_OffersTheDictionaryOfTheSettings()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_slownikelem (sl_idslownika, sl_nazwa) VALUES (31, 'Wymiana'), (31, 'Naprawa'), (32, 'Inne')");
            PluginSettings.Settings = new PluginSettings { IdSlownikRozwiazan = 31 };
            var vm = new SetSolutionVM();
            // Only elements of dictionary 31 are offered, sorted by name even though they were
            // inserted in the other order.
            Assert.Equal(new[] { "Naprawa", "Wymiana" }, vm.SolutionsList.Select(x => x.Name));
            var ok = new SetSolutionController();
            Assert.Equal((true, false), (ok.CanOk(vm).IsVisible, ok.CanCancel(vm).IsVisible));
        }

        [Fact]
        public void DocumentRows_ItemsWithoutABatchHaveNoBatchColumns()
        {
            var storageItem = new Item();
            var row = new TableStorageDocumentElement(storageItem);
            // The stub has no batch, so both batch serial numbers are null while the id comes from
            // the item.
            Assert.Equal((7, null, null), (row.Id, row.ReferedBatchSerialNumber, row.FirstAvaliableSerialNumber));
            var commercialRow = new TableDocumentElement(new Item { TranselemyDlaSkojlog = new[] { storageItem } });
            Assert.Equal((7, null), (commercialRow.Id, commercialRow.ReferedBatchSerialNumber));
        }

        /// <summary>
        /// A stub item with ID 7, no batch and a settable list of linked items; every other member
        /// returns a fixed value or null.
        /// </summary>
        private sealed class Item : ITranselem
        {
            public int ID => 7; public RecordTID TID => null; public string Nazwa => "Towar"; public int TowarID => 0;
            public decimal WartoscNettoWalutaDok => 0; public decimal WartoscVatWalutaDok => 0; public IDokument Dokument => null; public IPartia Partia => null;
            public IEnumerable<ITranselem> TranselemyDlaSkojlog { get; set; } public IEnumerable<IRuchFifo> RuchyFifoDlaPozycjaDokumentu => null; public ITranselem Skojlog => null;
        }
    }

    // The core's controllers in the host's catalog, as in the app.
    internal static class CoreControllers
    {
        /// <summary>
        /// Adds the assembly of ControllerService to the host's aggregate catalog at most once; the
        /// lock stops two tests from both passing the check and adding it twice.
        /// </summary>
        public static void Ensure()
        {
            var catalog = (AggregateCatalog)ApplicationComponentManager.Manager.Catalog;
            lock (catalog)
                if (!catalog.Catalogs.OfType<AssemblyCatalog>().Any(x => x.Assembly == typeof(ControllerService).Assembly))
                    catalog.Catalogs.Add(new AssemblyCatalog(typeof(ControllerService).Assembly));
        }
    }
}
