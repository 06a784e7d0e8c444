using Zalledor.Data.Scripts.Interfaces.HomeBanking.Exceptions;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers
{
   /// <summary>
   /// Base helper through which import modules create transfers and hand them back.
   /// </summary>
   public abstract class HBImportHelper
   {
      public HBImportHelper()
      {

      }

      /// <summary>
      /// Tworzy nowy obiekt przelewu
      /// </summary>
      /// <returns>obiekt HBSingleTransfer</returns>
      public abstract HBSingleTransfer CreateNewTransfer();

      /// <summary>
      /// Dodaje przetworzony przelew do pobrania
      /// </summary>
      /// <param name="singleTransfer">przelew</param>
      public abstract bool AddTransferToOutput(HBSingleTransfer singleTransfer);
   }
}
