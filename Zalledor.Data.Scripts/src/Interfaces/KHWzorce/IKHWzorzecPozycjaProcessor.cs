using Zalledor.Data.DB;
using Zalledor.Data.Scripts.Interfaces.KHWzorce;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
    /// <summary>
    /// Interface do kontroli dekretacji z wzorca typu KHWzorzecPozycja
    /// </summary>
    [Guid("E4BFB440-F726-4137-8371-9FCFC8B2942C")]
    public interface IKHWzorzecPozycjaProcessor<T> where T : ITableRecordDefinition
    {
        /// <summary>
        /// Zwraca kolekcję opisujących zapisy do wygenerowania 
        /// </summary>
        /// <param name="outZapisElems">Kolekcja opisująca zapisy do wygenerowania</param>
        /// <param name="objFor">Obiekt wmontowany w definicję wzorca typu KHWzorzecPozycja. Obiekt należy zdefiniować na podstawie oddzielnego interfejsu.</param>
        void ProcessIt(out List<IOutZapisElem> outZapisElems, T objFor);
    }
}
