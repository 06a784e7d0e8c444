/*
 * Marks a class as a MEF export of IHomeBanking, with an optional contract name.
 */
using System.ComponentModel.Composition;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking
{
   public class HomeBankingExportAttribute : ExportAttribute
   {
      public HomeBankingExportAttribute(string contractName = null)
          : base(contractName, typeof(IHomeBanking))
      {
      }
   }
}
