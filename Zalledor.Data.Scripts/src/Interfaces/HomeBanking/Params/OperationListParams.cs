/*
 * The defaults cover every operation from 1 January 2000 up to construction time, both incoming
 * and outgoing; AccountIBAN has no default and starts null.
 */
using Zalledor.Internal.Enums;
using System;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Params
{
   public class OperationListParams
   {
      public OperationListParams()
      {
         FromDate = new DateTime(2000, 1, 1);
         ToDate = DateTime.Now;
         WithIncoming = true;
         WithOutgoing = true;
      }

      public string AccountIBAN { get; set; }
      public DateTime FromDate { get; set; }
      public DateTime ToDate { get; set; }
      public bool WithIncoming { get; set; }
      public bool WithOutgoing { get; set; }
   }
}
