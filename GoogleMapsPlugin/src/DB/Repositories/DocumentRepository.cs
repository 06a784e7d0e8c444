/*
 * Reads the correspondence country ID, city, street and zip code of one document from the
 * tg_transakcje table. Each column is aliased to the matching property name of
 * DocumentCorrespondenceAdressModel.
 */
using Zalledor.Data.DB;
using GoogleMapsPlugin.Models;
using System.Linq;
using FenraNix.Sql;

namespace GoogleMapsPlugin.DB.Repositories
{
    public static class DocumentRepository
    {
        public static DocumentCorrespondenceAdressModel GetCorrespondenceAdress(int documentID)
        {
            var query = new SqlQuerySelect();
            var documentTable = query.From.Add("tg_transakcje");
            query.Select.Add(documentTable, "tr_oidkraju", "CountryID");
            query.Select.Add(documentTable, "tr_omiasto", "City");
            query.Select.Add(documentTable, "tr_oadres", "Street");
            query.Select.Add(documentTable, "tr_okodpocz", "ZipCode");
            query.Where.AddEquals(documentTable.Column("tr_idtrans"), SqlExpression.Argument(documentID));
            // FirstOrDefault takes the first matching row, or null when no row has this document
            // ID.
            return DbManager.Execute<DocumentCorrespondenceAdressModel>(query).FirstOrDefault();
        }
    }
}
