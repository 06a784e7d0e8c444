using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Newtonsoft.Json;
using Xunit;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Import plug-in, loaded by the started app from its modules/ folder, run by its command.
    /// </summary>
    [Collection("App")]
    public class ImportTests
    {
        private readonly StartedApp m_app;

        public ImportTests(StartedApp app) => m_app = app;

        [Fact]
        public void Import_OpensWithItsFileField_AndAddsAnEventPerRow_ARowWithABadNumberGivesItsError()
        {
            // A procedure of the plug-in (its settings): each row adds an event of a CRM procedure.
            var model = AppDomain.CurrentDomain.GetAssemblies().Single(x => x.GetName().Name == "ImportPlugin").GetType("ImportPlugin.Settings").GetProperty("Model");
            model.SetValue(null, JsonConvert.DeserializeObject("[{ ID: 'zd', Name: 'Zdarzenia', Stages: [{ Number: 1, ControllerUrl: '/CRM/Zdarzenia', Steps: [{ Number: 1, "
                + "MethodUrl: '/CRM/Zdarzenia/Dodaj', ColumnNamesMap: { Temat: 'Temat', IDProcedury: 'Procedura' } }] }] }]", model.PropertyType));
            var file = Path.Combine(m_app.Folder, "zdarzenia.xlsx");
            WriteXlsx(file, new[] { "Temat", "Procedura" }, new[] { "Import A", "7" }, new[] { "Import B", "siedem" }, new[] { "Import C", "8" });

            var window = m_app.Open(m_app.Commands.Single(x => x.Caption == "Importuj obiekty").Execute);
            m_app.Invoke(() => window.Find<LookUpEdit>().EditValue = "zd");
            var picker = m_app.Open(window.Find<Button>(x => x.Text == "..." && x.Parent.GetType().Name == "DvFileEditControl").PerformClick);
            picker.ChooseFile(file);
            m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Importuj").PerformClick());
            string[] Messages() => m_app.Rows(window.Form).Select(x => x["FileRowId"] + " " + x["Message"]).ToArray();
            StartedApp.WaitFor(() => Messages().LastOrDefault() == " Zakończono import", "the import's end");
            var messages = Messages();
            window.Close();

            // The picker lists the sheets the field's UIFile names.
            Assert.Contains("*.xls; *.xlsx", picker.Texts);
            Assert.Equal(new[] { " Wczytano wierszy: 3", "2 Wykonano wiersz 2", "3 Etap 1: Input string was not in a correct format.", "4 Wykonano wiersz 4" }, messages.Skip(1).Take(4));
            Assert.Equal("Import A 7;Import C 8", DbManager.ExecuteScalar<string>("SELECT string_agg(zd_temat || ' ' || zd_idprocedury, ';' ORDER BY zd_id) FROM tb_zdarzenia WHERE zd_temat LIKE 'Import %'"));
        }

        [Fact]
        public void Import_ItsMessagesFillTheRoomTheirWindowLeavesThem()
        {
            var window = m_app.Open(m_app.Commands.Single(x => x.Caption == "Importuj obiekty").Execute);
            var grid = window.Find<GridControl>();
            // As wide as the window but the margins, and as much higher as the window is made.
            StartedApp.WaitFor(() => m_app.Invoke(() => window.Form.ClientSize.Width - grid.Width <= 12), "the messages as wide as their window", 20);
            var height = m_app.Invoke(() => grid.Height);
            m_app.Run(() => window.Form.Height += 100);
            StartedApp.WaitFor(() => m_app.Invoke(() => grid.Height) == height + 100, "the messages to grow with their window", 20);
            window.Close();
        }

        // A minimal .xlsx: one sheet, numbers as numbers, other texts inline.
        private static void WriteXlsx(string path, params string[][] rows)
        {
            string Cell(string v, int c, int r) => double.TryParse(v, out _) ? $"<c r=\"{(char)('A' + c)}{r}\"><v>{v}</v></c>" : $"<c r=\"{(char)('A' + c)}{r}\" t=\"inlineStr\"><is><t>{v}</t></is></c>";
            var data = string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((v, c) => Cell(v, c, r + 1))) + "</row>"));
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in new[]
                {
                    ("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Dane\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
                    ("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
                    ("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>{data}</sheetData></worksheet>"),
                })
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Item1).Open()))
                        writer.Write(part.Item2);
        }
    }
}
