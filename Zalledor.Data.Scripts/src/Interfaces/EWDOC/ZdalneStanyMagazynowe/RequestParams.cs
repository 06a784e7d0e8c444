/*
 * Holds the two request values TowarID and TowarKod, both freely settable.
 */
namespace Zalledor.Data.Scripts.Interfaces.EWDOC.ZdalneStanyMagazynowe
{
   public class RequestParams
   {
      public int TowarID { get; set; }
      public string TowarKod { get; set; }
   }
}
