/*
 * Defines a parameter type for transfer export that has no members.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Params
{
   public class ExportTransferParams
   {
   }
}
