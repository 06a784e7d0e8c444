/*
 * Checks two plugin scripts directly, without a database: the Example ledger-line processor and
 * the text helpers of the home banking export.
 */
using System.Collections.Generic;
using System.Linq;
using Plugins.KHWzorzecPozycjaProcessor.Example;
using Xunit;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using Zalledor.Scripts.SimpleHomeBankingPlugin;

namespace Zalledor.Data.Scripts.Tests
{
    public class PluginTests
    {
        [Fact]
        public void Example_ProducesItsLedgerLineWithFourDimensions()
        {
            IKHWzorzecPozycjaProcessor<IDokument> processor = new Example();
            // Example runs with a null document, and the test expects one fixed line from it.
            processor.ProcessIt(out List<IOutZapisElem> lines, null);

            var line = Assert.Single(lines);
            Assert.Equal("410", line.KontoWn);
            Assert.Equal(100m, line.WartoscPLN);
            Assert.Equal(1, line.IDWaluty);
            // The test compares the integer quotient, so any fraction equal to one passes, 2/2 as
            // well as 1/1.
            Assert.Equal(1L, line.KursWaluty.Numerator / line.KursWaluty.Denominator);
            Assert.Equal("Przykladowy zapis", line.Opis);
            Assert.Empty(line.WymiaryMa);
            Assert.Equal(new[] { "44", "45", "46", "47" }, line.WymiaryWn.Select(x => x.Referencja));
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, line.WymiaryWn.Select(x => x.WartoscWAL));
            Assert.All(line.WymiaryWn, x => Assert.Equal(6, x.IDWymiaru));
        }

        [Fact]
        public void Podziel_SplitsIntoLinesOf35_KeepsGivenBreaks_AndMakesTheTextSafeForAQuotedField()
        {
            var pli = new PLI16HomeBanking();
            var a35 = new string('a', 35);
            // With 3 lines asked for, the 37 characters become a 35-character line, then the 2
            // left over, then an empty third line, all joined by bars.
            Assert.Equal(a35 + "|bb|", pli.Podziel(a35 + "bb", 3));
            Assert.Equal(a35, pli.Podziel(a35 + "bb", 1));
            Assert.Equal("one|two||", pli.Podziel("one|two", 4));
            Assert.Equal("one|" + a35, pli.Podziel("one|" + a35 + "b|three", 2));
            // Commas become spaces and double quotes become closing parentheses; the empty second
            // line still shows as a trailing bar.
            Assert.Equal("a  b )c)|", pli.Podziel("a, b \"c\"", 2));
            Assert.Equal("\"say hi\"", pli.Escape("say \"hi\""));
        }
    }
}
