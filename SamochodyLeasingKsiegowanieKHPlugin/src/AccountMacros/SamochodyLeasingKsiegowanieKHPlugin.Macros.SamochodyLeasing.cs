/*
 * Splits each flagged passenger-car line of an FA document into two posting elements: the share of
 * its cost that falls under the configured limit and the share above it. The settings are read
 * once per call. For each transaction element, the goods record decides whether the line applies,
 * which limit to use, the leasing value the limit is compared against, and the two debit accounts.
 * Lines that are not flagged, or whose leasing value is zero, add nothing.
 */
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using SamochodyLeasingKsiegowanieKHPlugin.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.Data.DB.Custom;
using Zalledor.Internal.Enums;
using Zalledor.Collections;

namespace SamochodyLeasingKsiegowanieKHPlugin.AccountMacros
{
    [Guid("2243908C-916B-430F-9407-4664FEF1CBC2")]
    [KHWzorzecPozycjaProcessorExport(eDataType.FA, "Samochody leasing")]
    class SamochodyLeasing : IKHWzorzecPozycjaProcessor<IDokument>
    {
        public void ProcessIt(out List<IOutZapisElem> outZapisElems, IDokument objFor)
        {
            var settings = PluginSettings.PluginSetting;

            // The list is created before the null check, so callers always get a list, empty when
            // the document has no elements.
            outZapisElems = new List<IOutZapisElem>();

            var tranelems = objFor.TranselemyDlaDokument?.ToList();
            if (tranelems == null)
                return;

            foreach (var tr in tranelems)
            {
                var towar = DTManager.Default.GetDTByType<DTTowary>(tr.TowarID);

                //tylko dla towarów z flagą "samochód osobowy"
                if (!towar.Record.CzyLeasingSamOs)
                    continue;

                decimal limit;
                // A car type matching neither case gets limit 0, so the whole cost lands on the
                // second element.
                switch (towar.Record.GetLeasingSamOsTyp())
                {
                    case KHLeasingCarType.Spalinowe:
                        limit = settings.Limit;
                        break;
                    case KHLeasingCarType.Elektryczne:
                        limit = settings.LimitElectric;
                        break;
                    default:
                        limit = 0;
                        break;
                }

                //zabezpieczenia
                var wartoscTowaru = towar.Record.WartoscLeasingu;
                // The leasing value is the divisor in both splits below, so a zero value skips the
                // line.
                if (wartoscTowaru == 0)
                    continue;
                // The limit never exceeds the car's value: with a value of 100000 and a limit of
                // 150000 the limit becomes 100000, and the second element is 0.
                limit = Math.Min(limit, wartoscTowaru);

                // The base is the net amount in document currency; with private use flagged, half
                // the VAT is added, e.g. net 1000 and VAT 230 give 1115.
                var wartoscKosztuNetto = tr.WartoscNettoWalutaDok;

                //dodanie wartości vat do wyliczenia przypadających na pryw
                if (towar.Record.CzyLeasingSamOsPrywatneUzytkowanie)
                    wartoscKosztuNetto += tr.WartoscVatWalutaDok / 2;

                var ele1 = new OutZapisElem();
                ele1.KontoWn = towar.Record.KontoKH1;
                // With value 300000, limit 150000 and base 3000, this gives 1500 and the next
                // element gives 1500. Each is rounded on its own, so their sum can differ from the
                // base by a cent.
                ele1.WartoscPLN = Math.Round((limit * wartoscKosztuNetto) / wartoscTowaru, 2);
                ele1.Opis = objFor.PelnyNumer + " Koszt KUP";

                var ele2 = new OutZapisElem();
                ele2.KontoWn = towar.Record.KontoKH2;
                ele2.WartoscPLN = Math.Round(((wartoscTowaru - limit) * wartoscKosztuNetto) / wartoscTowaru, 2);
                ele2.Opis = objFor.PelnyNumer + " Koszt NKUP";

                outZapisElems.Add(ele1);
                outZapisElems.Add(ele2);
            }
        }
    }
}
