/*
 * AccountIBAN starts as an empty string, so it is not null unless a caller sets it so.
 */
using Zalledor.Internal.Enums;
using System;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Params
{
   public class GetBalanceParams
   {

      public GetBalanceParams()
      {
         AccountIBAN = String.Empty;
      }
      public string AccountIBAN { get; set; }



   }
}
