using System.Runtime.InteropServices;
using Zalledor.Data.DB;

namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
    /// <summary>
    /// Interface do kontroli dekretacji z wzorca typu KHWzorzec.
    /// </summary>
    [Guid("E48D3BC9-AB3A-42AD-8DFC-3217DC3ADFEA")]
    public interface IKHWzorcePostProcessor<T> where T : ITableRecordDefinition
    {
        /// <summary>
        /// Kontrola dekretacji z wzorca typu KHWzorzec.
        /// </summary>
        /// <param name="value">Obiekt opisujący bloki kont księgowych</param>
        /// <param name="objFor">Obiekt wmontowany w definicję wzorca typu KHWzorzec. Obiekt należy zdefiniować na podstawie oddzielnego interfejsu.</param>
        void ProcessIt(Interfaces.KHWzorce.IValue value, T objFor);
    }
}
