/*
 * Exercises the import plugin against a test controller registered in the host's API. One part is
 * the procedure designer, which builds procedures, stages and steps and stores them in the
 * plugin's settings; the other is the import, which reads an .xlsx and calls the API for each data
 * row. TestKlienciController gives the designer one method with an input object and one without,
 * and its Dodaj writes the clients that the import assertions look for. The import tests poll the
 * view model's messages for the closing message instead of expecting the work to be done when
 * Execute returns. WriteXlsx builds the input files in the temp folder, and each test deletes them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using FenraNix.UI;
using FenraNix.UI.Components;
using ImportPlugin.Models;
using ImportPlugin.UI.Controllers;
using ImportPlugin.UI.ViewModels;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.DynamicExpression;
using Zalledor.Logic.Attributes;
using Zalledor.Logic.Controllers;

namespace Zalledor.Plugins.Tests
{
    /// <summary>
    /// Input object of Dodaj; its three properties are the fields the designer offers for mapping.
    /// </summary>
    public class NowyKlient
    {
        public string Miejscowosc { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
    }

    // A controller of the host's API: adds a client.
    [Export(typeof(IController))]
    [ControllerUrl("/Test/Klienci")]
    public class TestKlienciController : IController
    {
        /// <summary>
        /// Inserts a client from the three fields and returns its new id, which an import stage can
        /// pass on as its output.
        /// </summary>
        public int Dodaj(NowyKlient k) =>
            DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_miejscowosc, k_ulica, k_nrdomu) VALUES ({0}, {1}, {2}) RETURNING k_idklienta", k.Miejscowosc, k.Ulica, k.NrDomu);

        /// <summary>
        /// Takes no parameters, so a step on this method has nothing to map.
        /// </summary>
        public long Ile() => DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_klient");
    }

    [Collection("Plugins database")]
    public class ImportPluginTests
    {
        [Fact]
        public void ProcedureDesigner_BuildsStagesAndSteps_AndStoresThem()
        {
            var list = new ProcedureListVM(new List<ProcedureModel>());
            new ProcedureListController().AddProcedure(list);
            var procedure = list.Procedures.Single();
            new ProcedureController().AddStage(procedure);
            var stage = procedure.Stages.Single();
            stage.ControllerUrl = "/Test/Klienci";

            var step = new StepVM(stage) { MethodUrl = "/Test/Klienci/Dodaj" };
            // Fields are listed by name in alphabetical order, not in declared order, so index 0
            // is Miejscowosc and index 2 is Ulica.
            Assert.Equal(new[] { "Miejscowosc", "NrDomu", "Ulica" }, step.ApiFieldsMap.Select(x => x.ApiFieldName));
            step.ApiFieldsMap[0].FieldColumnName = "Miasto";
            step.ApiFieldsMap[2].FieldColumnName = "Ulica";
            step.FocusedApiField = step.ApiFieldsMap[1];
            // The preprocessor belongs to the focused field, NrDomu, and supplies the constant 7
            // instead of a column.
            var preprocessor = new StepPreprocessorVM(step, "NrDomu") { IsActive = true, ConstansValue = "7" };
            new StepPreprocessorController().Apply(preprocessor);
            new StepController().Apply(step);
            // Apply runs on the preprocessor, then the step, then the list; after the list's Apply
            // the procedure is in the plugin's settings.
            new ProcedureListController().Apply(list);

            var stored = ImportPlugin.Settings.Model.Single(x => x.ID == procedure.Procedure.Model.ID);
            var storedStep = stored.Stages.Single().Steps.Single();
            Assert.Equal("/Test/Klienci/Dodaj", storedStep.MethodUrl);
            Assert.Equal("Miasto", storedStep.ColumnNamesMap["Miejscowosc"]);
            Assert.Equal("7", storedStep.PreprocesorMap["NrDomu"].ConstansValue);
        }

        [Fact]
        public void ProcedureDesigner_StepOfAMethodWithoutInput_HasNoFieldsToMap()
        {
            var list = new ProcedureListVM(new List<ProcedureModel>());
            new ProcedureListController().AddProcedure(list);
            var procedure = list.Procedures.Single();
            new ProcedureController().AddStage(procedure);
            var stage = procedure.Stages.Single();
            stage.ControllerUrl = "/Test/Klienci";

            var step = new StepVM(stage) { MethodUrl = "/Test/Klienci/Ile" };
            new StepController().Apply(step);
            // A method without input gives the stored step an empty column map.
            Assert.Empty(stage.Model.Steps.Single().ColumnNamesMap);

            step = new StepVM(stage) { MethodUrl = "/Test/Klienci/Dodaj" };
            step.ApiFieldsMap[0].FieldColumnName = "Miasto";
            // Switching to a method without input drops the fields offered for the previous
            // method, along with the mapping just set.
            step.MethodUrl = "/Test/Klienci/Ile";
            Assert.Empty(step.ApiFieldsMap);
            // A cleared method choice leaves the step as it is, and Apply saves nothing.
            step.MethodUrl = null;
            new StepController().Apply(step);
            Assert.Single(stage.Model.Steps);
        }

        [Fact]
        public void Import_OfAnXlsx_CallsTheApiForEachRow()
        {
            ImportPlugin.Settings.Model = new List<ProcedureModel>
            {
                new ProcedureModel
                {
                    ID = "imp-1", Name = "Import klientów", IgnoreNullValues = true,
                    // Stage 1's output (the field's name, as the designer keeps it) is #E1 to stage 2.
                    Stages = { new StageModel { Number = 1, ControllerUrl = "/Test/Klienci", OutputFieldPath = "Int32", Steps = { new StepModel
                    {
                        // NrDomu comes from an expression giving the length of the row's Miasto
                        // value, so a row with Opole gets 5 and one with Nysa gets 4.
                        Number = 1, MethodUrl = "/Test/Klienci/Dodaj",
                        ColumnNamesMap = new Dictionary<string, string> { ["Miejscowosc"] = "Miasto", ["Ulica"] = "Ulica" },
                        PreprocesorMap = new Dictionary<string, StepPreprocessorModel> { ["NrDomu"] = new StepPreprocessorModel { IsActive = true,
                            DynamicExpression = new DynamicExpressionContent { Enable = true, Code = "return TryGetRowValueStr(\"Miasto\").Length;" } } }
                    } } }, new StageModel { Number = 2, ControllerUrl = "/Test/Klienci", Steps = { new StepModel { Number = 1, MethodUrl = "/Test/Klienci/Dodaj",
                        ColumnNamesMap = new Dictionary<string, string> { ["Miejscowosc"] = "Ulica", ["Ulica"] = "#E1" } } } } }
                }
            };
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            // The first row is the header, and its texts match the column names in the maps; the
            // two data rows become file rows 2 and 3.
            WriteXlsx(file, new[] { "Miasto", "Ulica" }, new[] { "Opole", "Ozimska" }, new[] { "Nysa", "Rynek" });
            try
            {
                var vm = new ImportVM { ProcedureID = "imp-1", DataFile = new UIFileSource(file) };
                new ImportResultsController().Execute(vm);
                // Checks every 100 ms, at most 300 times, until the last message is the closing
                // one; the asserts below run even if it never comes.
                for (var i = 0; i < 300 && vm.Messages.LastOrDefault()?.Message != "Zakończono import"; i++)
                    Thread.Sleep(100);

                Assert.Equal(new int?[] { 2, 3 }, vm.Messages.Where(x => x.Status == DataStateType.Success).Select(x => x.FileRowId));
                // Each stage 1 client carries its row's town and street, plus the number computed
                // from the town's length.
                Assert.Equal(2L, DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_klient WHERE (k_miejscowosc, k_ulica, k_nrdomu) IN (('Opole', 'Ozimska', '5'), ('Nysa', 'Rynek', '4'))"));
                // Each stage 2 client has its row's street as its town and, as its street, the id
                // of the matching stage 1 client as text; the join finds one such pair per row.
                Assert.Equal(2L, DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_klient a JOIN tb_klient b ON b.k_ulica = a.k_idklienta::text AND b.k_miejscowosc = a.k_ulica WHERE a.k_miejscowosc IN ('Opole', 'Nysa')"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Import_OfAnotherProcedureAfterARun_ShowsOnlyItsOwnMessages()
        {
            // Neither procedure has stages; only the messages of the shared view model are
            // checked.
            ImportPlugin.Settings.Model = new List<ProcedureModel> { new ProcedureModel { ID = "imp-a", Name = "A" }, new ProcedureModel { ID = "imp-b", Name = "B" } };
            var first = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var second = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            WriteXlsx(first, new[] { "Miasto" }, new[] { "Opole" }, new[] { "Nysa" });
            WriteXlsx(second, new[] { "Miasto" }, new[] { "Brzeg" });
            try
            {
                var vm = new ImportVM();
                void Run(string procedure, string file)
                {
                    vm.ProcedureID = procedure;
                    vm.DataFile = new UIFileSource(file);
                    new ImportResultsController().Execute(vm);
                    // Besides the closing message, the wait also needs ProcedureNameCanWrite to be
                    // true again before the next run starts.
                    for (var i = 0; i < 300 && !(vm.Messages.LastOrDefault()?.Message == "Zakończono import" && vm.ProcedureNameCanWrite); i++)
                        Thread.Sleep(100);
                }
                Run("imp-a", first);
                Run("imp-b", second);

                // After the second run the messages begin with loading the second file, so none of
                // the first run's remain; its single data row is file row 2.
                Assert.Equal("Wczytywanie pliku " + second, vm.Messages.First().Message);
                Assert.Equal(new int?[] { 2 }, vm.Messages.Where(x => x.Status == DataStateType.Success).Select(x => x.FileRowId));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }

        // A minimal .xlsx: one sheet of inline strings.
        private static void WriteXlsx(string path, params string[][] rows)
        {
            // The cell reference is the letter A advanced by the column index, followed by the
            // 1-based row number, so the second cell of the first row is B1.
            string Cell(string v, int c, int r) => $"<c r=\"{(char)('A' + c)}{r}\" t=\"inlineStr\"><is><t>{v}</t></is></c>";
            // Rows are numbered from 1 in the order given, so rows[0] becomes row 1.
            var data = string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((v, c) => Cell(v, c, r + 1))) + "</row>"));
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // The workbook names one sheet, the relationships part points that sheet's id at the
            // worksheet part, and the worksheet holds the rows.
            var parts = new Dictionary<string, string>
            {
                ["xl/workbook.xml"] = $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Dane\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = $"<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>{data}</sheetData></worksheet>",
            };
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open(), new System.Text.UTF8Encoding(false)))
                        writer.Write(part.Value);
        }
    }
}
