/*
 * Defines the base for export helpers. Derived classes create outgoing transfers, queue them with
 * AddToOutput, and report a status and an exception per payment ID. Construction turns
 * AllowLaczenie off and AllowMarkingPayments on, and Initializer is resolved on demand.
 */
using System;

using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers
{
   public abstract class HBExportHelper
   {
      public abstract HBSingleOutTransfer CreateOutTransfer();

      public abstract HBSingleOutTransfer CreateOutTransfer(int IDPlatnosci);

      /// <summary>
      /// Dodaje operację wychodzącą do kolejki eksportu.
      /// </summary>
      /// <param name="outTransfer">Obiekt zawierający dane</param>
      public abstract bool AddToOutput(HBSingleOutTransfer outTransfer);


      public abstract eOutStatus GetStatusByIDPlatnosci(int IDPlatnosci);

      public abstract Exception GetExceptionByIDPlatnosci(int IDPlatnosci);

      protected HBExportHelper()
      {
         AllowLaczenie = false;
         AllowMarkingPayments = true;
      }

      public virtual bool AllowLaczenie { get; set; }

      public virtual bool AllowMarkingPayments { get; set; }

      private IOutTransferInitializer _Initializer;
      public virtual IOutTransferInitializer Initializer
      {
         get
         {
            // Resolved only while no initializer is held; a value assigned through the setter is
            // kept, and assigning null makes the next read resolve again.
            if (_Initializer == null)
            {
               _Initializer = ApplicationComponentManager.GetDefaultExportInstance<IOutTransferInitializer>();
            }

            // If the component manager provides no default, every read throws instead of returning
            // null.
            if (_Initializer == null)
            {
               throw new NotImplementedException("Brak obiektu initializera (IOutTransferInitializer)!");
            }

            return _Initializer;
         }
         set
         {
            _Initializer = value;
         }
      }
   }
}
