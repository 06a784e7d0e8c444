using Zalledor.Data.Scripts.Interfaces.HomeBanking;
using System;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Exceptions
{
   /// <summary>
   /// Wyjątek wyrzucany przez klasy HomeBankingów.
   /// </summary>
   public class HomeBankingException : Exception
   {
      /// <summary>
      /// Domyślny konstruktor.
      /// </summary>
      /// <param name="msg">Nazwa wyjątku - wiadomość, która pokazuje się po stworzeniu Exceptiona i wyrzuceniu go.</param>
      public HomeBankingException(string msg) : base(msg)
      {
      }

   }
}
