using System.Collections.Generic;
using Zalledor.Data.DB;
using Zalledor.Logic.DTO;
using Zalledor.Logic.DTO.Media;
using ReklamacjePlugin.Models;

namespace ReklamacjePlugin.Helpers
{
    /// <summary>
    /// Reads of the complaint items: their attachments and the dictionaries they pick from.
    /// </summary>
    public static class ComplaintPositionHelper
    {
        /// <summary>
        /// The attachments of the complaint item, in the order they were added.
        /// </summary>
        public static IList<ZalacznikDTO> GetComplaintElementAttachments(int complaintElementId)
        {
            return DbManager.Execute<ZalacznikDTO>("SELECT za_id AS ID, za_nazwa AS Nazwa FROM tb_zalaczniki WHERE za_typdanych = {0} AND za_idwlasciciela = {1} ORDER BY za_id",
                (int)TypDanychRekordu.PozycjaReklamacji, complaintElementId);
        }

        /// <summary>
        /// The entries of the dictionary; empty when none is set.
        /// </summary>
        public static List<DictionaryModel> GetDict(int? dictionaryId)
        {
            if (dictionaryId == null)
                return new List<DictionaryModel>();
            return new List<DictionaryModel>(DbManager.Execute<DictionaryModel>("SELECT sl_id AS Id, sl_nazwa AS Name FROM tb_slownikelem WHERE sl_idslownika = {0} ORDER BY sl_nazwa", dictionaryId.Value));
        }
    }
}
