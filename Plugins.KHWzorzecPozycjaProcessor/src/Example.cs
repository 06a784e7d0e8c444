/*
 * Returns one fixed sample entry for the given document: KontoWn "410", value 100 and four
 * WymiaryWn items, all built from constants.
 */
using Zalledor.Data.DB.Tables;
using Zalledor.Data.Scripts.Attributes;
using Zalledor.Data.Scripts.Interfaces;
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Plugins.KHWzorzecPozycjaProcessor.Example
{
    [AllarenExtensionImplementationDescription(typeof(IKHWzorzecPozycjaProcessor<IDokument>), "Przykladowe tworzenie zapisów ze wzorca")]
    [Guid("91FEBD52-0682-4BFA-AED8-F33025FF1E6B")]
    public class Example : IKHWzorzecPozycjaProcessor<IDokument>
    {
        public void ProcessIt(out List<IOutZapisElem> outZapisElems, IDokument objFor)
        {
            // An out parameter must be assigned before the method returns, so a fresh list is
            // created on each call.
            outZapisElems = new List<IOutZapisElem>();

            OutZapisElem elem = new OutZapisElem();
            elem.KontoWn = "410";
            elem.WartoscPLN = 100;
            elem.Opis = "Przykladowy zapis";

            // Four passes, i = 0 to 3, give Referencja "44" to "47" and WartoscPLN 1 to 4,
            // totalling 10.
            for(int i = 0; i < 4; ++i)
            {
                OutWymiarElem wym = new OutWymiarElem();
                wym.IDWymiaru = 6;
                wym.Referencja = $"{44 + i}";
                wym.IDWaluty = 1;
                wym.WartoscPLN = i + 1;

                elem.WymiaryWn.Add(wym);
            }

            outZapisElems.Add(elem);
        }
    }
}
