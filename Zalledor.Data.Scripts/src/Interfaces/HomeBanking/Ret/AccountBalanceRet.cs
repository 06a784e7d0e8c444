/*
 * Plain result holder: eight decimal amounts that default to zero and the string Waluta that
 * defaults to null, all freely settable.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Ret
{
   public class AccountBalanceRet
   {
      public decimal SaldoBiezace { get; set; }
      public decimal SaldoDostepne { get; set; }
      public decimal SrodkiDostepne { get; set; }
      public decimal PrzekroczenieSalda { get; set; }
      public decimal KwotaZablokowana { get; set; }
      public decimal OdsetkiNalezne { get; set; }
      public decimal OprocentowanieSaldaDodatniego { get; set; }
      public decimal OdsetkiOdSaldaUjemnego { get; set; }
      public string Waluta { get; set; }
   }
}
