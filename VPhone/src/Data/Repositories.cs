/*
 * Reads and writes the phone module's PostgreSQL data through DbManager, with one static
 * repository per entity: SIP accounts, employees, clients, client persons, caller identities and
 * call history. Values reach each query through numbered {0} placeholders passed as arguments to
 * DbManager. The list methods share one pattern. An empty search text becomes null so the ILIKE
 * filter is skipped, and ListSql.OrderBy maps the requested sort property to a column through each
 * repository's own dictionary. IdentityRepository resolves a phone number to an IdentityModel, and
 * HistoryRepository stores that identity with each call row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VPhone.Logic.Voip;
using VPhone.Model;
using VPhone.Models;

namespace VPhone.Data
{
    /// <summary>
    /// Order of a list: the sorted property's column from the list's own map, else the default.
    /// </summary>
    internal static class ListSql
    {
        /// <summary>
        /// Only keys present in the map reach the SQL, because the column text comes from the map
        /// and not from the caller. For example, Department with Descending gives " ORDER BY
        /// p_dzial DESC", and any other direction gives ASC. A null sort, a null name or an
        /// unmapped name such as Login gives the default order.
        /// </summary>
        public static string OrderBy(ListSortData sort, IDictionary<string, string> columns, string defaultOrder)
        {
            if (sort == null || sort.ColumnName == null || !columns.TryGetValue(sort.ColumnName, out var column))
                return " ORDER BY " + defaultOrder;
            return " ORDER BY " + column + (sort.Direction == ListSortDirection.Descending ? " DESC" : " ASC");
        }
    }

    public static class UserRepository
    {
        /// <summary>
        /// The SIP account of the login, or null when the user has none.
        /// </summary>
        public static VoipUserModel GetVoipUser(string login)
        {
            // LIMIT 1 with FirstOrDefault yields at most one account, and null when the login has
            // no joined row.
            return DbManager.Execute<VoipUserModel>(
                "SELECT u.vpu_displayname AS \"DisplayName\", u.vpu_username AS \"UserName\", u.vpu_registername AS \"RegisterName\", " +
                "u.vpu_registerpassword AS \"RegisterPassword\", u.vpu_domain AS \"Domain\", u.vpu_port AS \"Port\" " +
                "FROM tb_vphone_user u JOIN tb_pracownicy p ON p.p_idpracownika = u.p_idpracownika WHERE p.p_login = {0} LIMIT 1", login).FirstOrDefault();
        }
    }

    public static class EmployeeRepository
    {
        /// <summary>
        /// The aliases are quoted so PostgreSQL keeps their case; they match the model's property
        /// names.
        /// </summary>
        private const string Select =
            "SELECT p_idpracownika AS \"ID\", p_imie AS \"Firstname\", p_nazwisko AS \"Surname\", p_dzial AS \"Department\", p_stanowisko AS \"Position\", " +
            "p_telwew AS \"InnerPhoneNumber\", p_telkom AS \"CellPhoneNumber\", p_telpryw AS \"PrivatePhoneNumber\", p_email AS \"EmailAddresses\" FROM tb_pracownicy";

        /// <summary>
        /// Keys are list property names. Name sorts by surname and then first name, the same order
        /// in which GetList builds its Name column.
        /// </summary>
        private static readonly IDictionary<string, string> s_columns = new Dictionary<string, string>
        {
            ["Name"] = "p_nazwisko, p_imie",
            ["Department"] = "p_dzial",
            ["InnerPhoneNumber"] = "p_telwew",
            ["CellPhoneNumber"] = "p_telkom",
        };

        public static EmployeeModel GetByKey(int id)
        {
            return DbManager.Execute<EmployeeModel>(Select + " WHERE p_idpracownika = {0}", id).FirstOrDefault();
        }

        /// <summary>
        /// Active employees whose name, department or numbers contain the condition; CanChat for
        /// those with the chat right.
        /// </summary>
        public static IList<EmployeeListModel> GetList(string condition, ListSortData sort)
        {
            // The left join keeps employees who have no rights row, and coalesce turns their
            // missing chat right into false. concat_ws skips null parts, so an employee with no
            // department still matches on name or numbers. ILIKE makes the match case-insensitive,
            // and a % or _ in the search text acts as a wildcard.
            return DbManager.Execute<EmployeeListModel>(
                "SELECT p.p_idpracownika AS \"ID\", p.p_login AS \"Login\", concat_ws(' ', p.p_nazwisko, p.p_imie) AS \"Name\", p.p_dzial AS \"Department\", " +
                "p.p_telwew AS \"InnerPhoneNumber\", p.p_telkom AS \"CellPhoneNumber\", coalesce(r.vpr_chat, false) AS \"CanChat\" " +
                "FROM tb_pracownicy p LEFT JOIN tb_vphone_rights r ON r.p_idpracownika = p.p_idpracownika " +
                "WHERE p.p_czyaktywny AND ({0}::text IS NULL OR concat_ws(' ', p.p_nazwisko, p.p_imie, p.p_dzial, p.p_telwew, p.p_telkom) ILIKE '%' || {0} || '%')" +
                ListSql.OrderBy(sort, s_columns, "p.p_nazwisko, p.p_imie"), string.IsNullOrEmpty(condition) ? null : condition);
        }
    }

    public static class ClientRepository
    {
        private const string Select =
            "SELECT k_idklienta AS \"ID\", k_kod AS \"Code\", k_typ AS \"Type\", k_status AS \"StatusID\", k_nazwa AS \"Name\", k_imie AS \"FirstName\", " +
            "k_nazwisko AS \"Surname\", k_nrdowodu AS \"DocumentIdentityNumber\", k_wydany AS \"Issuer\", k_datawydania AS \"IssueDate\", k_nip AS \"Nip\", " +
            "k_regon AS \"Regon\", k_ulica AS \"AddressStreet\", k_nrdomu AS \"AddressBuildingNumber\", k_nrlokalu AS \"AddressApartmentNr\", " +
            "k_kodpocztowy AS \"AddressZipOrPostalCode\", k_miejscowosc AS \"AddressCity\", k_wojewodztwo AS \"AddressStateOrProvince\", k_kraj AS \"AddressCountry\", " +
            "k_innyadreskoresp AS \"DifferentCorrespondenceAddress\", k_telefony AS \"PhoneNumbers\", k_emaile AS \"EmailAddresses\", k_www AS \"WebsiteAddress\" FROM tb_klient";

        private static readonly IDictionary<string, string> s_columns = new Dictionary<string, string>
        {
            ["Code"] = "k_kod",
            ["Name"] = "k_nazwa",
            ["Nip"] = "k_nip",
            ["AddressCity"] = "k_miejscowosc",
        };

        public static ClientModel GetByKey(int id)
        {
            // The correspondence address lives in the k_k* columns of the same row. The second
            // query aliases those columns to the ordinary address properties so that a second
            // ClientModel can carry them. Single expects exactly one row, since the same key has
            // just matched.
            var client = DbManager.Execute<ClientModel>(Select + " WHERE k_idklienta = {0}", id).FirstOrDefault();
            if (client != null)
                client.CorrespondenceAddress = DbManager.Execute<ClientModel>("SELECT k_kulica AS \"AddressStreet\", k_knrdomu AS \"AddressBuildingNumber\", k_knrlokalu AS \"AddressApartmentNr\", " +
                    "k_kmiejscowosc AS \"AddressCity\" FROM tb_klient WHERE k_idklienta = {0}", id).Single();
            return client;
        }

        public static IList<ClientModel> GetList(string condition, ListSortData sort)
        {
            // Searches code, name, NIP, city and the phone list; with no search text, every client
            // is returned ordered by name.
            return DbManager.Execute<ClientModel>(Select +
                " WHERE ({0}::text IS NULL OR concat_ws(' ', k_kod, k_nazwa, k_nip, k_miejscowosc, k_telefony) ILIKE '%' || {0} || '%')" +
                ListSql.OrderBy(sort, s_columns, "k_nazwa"), string.IsNullOrEmpty(condition) ? null : condition);
        }
    }

    public static class ClientPersonRepository
    {
        /// <summary>
        /// The left join keeps persons without a client, whose ClientName is then null.
        /// </summary>
        private const string Select =
            "SELECT o.ko_idosoby AS \"ID\", o.k_idklienta AS \"ClientID\", k.k_nazwa AS \"ClientName\", o.ko_imie AS \"Firstname\", o.ko_nazwisko AS \"Surname\", " +
            "o.ko_stanowisko AS \"Position\", o.ko_tytul AS \"PositionTitle\", o.ko_wplyw AS \"Influence\", o.ko_ulica AS \"AddressStreet\", " +
            "o.ko_kodpocztowy AS \"AddressZipOrPostalCode\", o.ko_miejscowosc AS \"AddressCity\", o.ko_telefony AS \"PhoneNumbers\", o.ko_emaile AS \"EmailAddresses\" " +
            "FROM tb_klientosoby o LEFT JOIN tb_klient k ON k.k_idklienta = o.k_idklienta";

        private static readonly IDictionary<string, string> s_columns = new Dictionary<string, string>
        {
            ["Name"] = "o.ko_nazwisko, o.ko_imie",
            ["ClientName"] = "k.k_nazwa",
            ["Position"] = "o.ko_stanowisko",
        };

        public static ClientPersonModel GetByKey(int id)
        {
            return DbManager.Execute<ClientPersonModel>(Select + " WHERE o.ko_idosoby = {0}", id).FirstOrDefault();
        }

        public static IList<ClientPersonModel> GetByClient(int clientId)
        {
            // Always ordered by surname and then first name; no list sort applies here.
            return DbManager.Execute<ClientPersonModel>(Select + " WHERE o.k_idklienta = {0} ORDER BY o.ko_nazwisko, o.ko_imie", clientId);
        }

        public static IList<ClientPersonModel> GetList(string condition, ListSortData sort)
        {
            return DbManager.Execute<ClientPersonModel>(Select +
                " WHERE ({0}::text IS NULL OR concat_ws(' ', o.ko_nazwisko, o.ko_imie, k.k_nazwa, o.ko_telefony) ILIKE '%' || {0} || '%')" +
                ListSql.OrderBy(sort, s_columns, "o.ko_nazwisko, o.ko_imie"), string.IsNullOrEmpty(condition) ? null : condition);
        }
    }

    public static class IdentityRepository
    {
        /// <summary>
        /// The employee, client's person or client with the number (compared without spaces and
        /// dashes), in that order; an unknown identity with the number when none has it.
        /// </summary>
        public static IdentityModel GetByTelephone(string number)
        {
            // CorrectChars runs first, then spaces and dashes are removed, so the number compares
            // with stored numbers that translate strips the same way. For example, if CorrectChars
            // keeps 601-234 567 as it is, the result is 601234567, which matches a stored 601 234
            // 567.
            var digits = Logic.PhoneNumberHelper.CorrectChars(number ?? string.Empty).Replace(" ", "").Replace("-", "");
            // The three branches tag their rows 0 for an employee, 2 for a client person and 1 for
            // a client, and these numbers must equal the IdentityType values because they are cast
            // to it below. The {0} <> '' guard stops an empty number from matching empty phone
            // fields. Client and person phone lists are split on their separator character before
            // comparing. NULL::integer gives the union's ConnectedID column a type for the later
            // bare NULL, and only the person branch fills that column, with its client id.
            var found = DbManager.Execute<IdentityRow>(
                "SELECT 0 AS \"Type\", p_idpracownika AS \"ID\", concat_ws(' ', p_nazwisko, p_imie) AS \"Name\", NULL::integer AS \"ConnectedID\" FROM tb_pracownicy " +
                "WHERE {0} <> '' AND {0} IN (translate(p_telwew, ' -', ''), translate(p_telkom, ' -', ''), translate(p_telpryw, ' -', '')) " +
                "UNION ALL SELECT 2, ko_idosoby, concat_ws(' ', ko_nazwisko, ko_imie), k_idklienta FROM tb_klientosoby " +
                "WHERE {0} <> '' AND {0} = ANY(string_to_array(translate(ko_telefony, ' -', ''), 'É')) " +
                "UNION ALL SELECT 1, k_idklienta, k_nazwa, NULL FROM tb_klient " +
                "WHERE {0} <> '' AND {0} = ANY(string_to_array(translate(k_telefony, ' -', ''), 'É')) LIMIT 1", digits).FirstOrDefault();

            // Number keeps the caller's original text, not the normalized digits; with no match,
            // the identity carries only that number.
            var identity = new IdentityModel { Number = number };
            if (found != null)
            {
                identity.Type = (IdentityType)found.Type;
                identity.ID = found.ID;
                identity.Name = found.Name;
                // Only a client person row can carry a connected id, pointing at its client; a
                // person with no client gets none.
                if (found.ConnectedID != null)
                {
                    identity.ConnectedObjectType = IdentityType.Client;
                    identity.ConnectedObjectID = found.ConnectedID;
                }
            }
            return identity;
        }

        /// <summary>
        /// Shape of one union row before it is copied into an IdentityModel.
        /// </summary>
        private class IdentityRow
        {
            public int Type { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
            public int? ConnectedID { get; set; }
        }
    }

    public static class HistoryRepository
    {
        /// <summary>
        /// One listed history row; EventID is null when no event is linked.
        /// </summary>
        public class HistoryItem
        {
            public int ID { get; set; }
            public DateTime Date { get; set; }
            public bool Incoming { get; set; }
            public string Number { get; set; }
            public string Name { get; set; }
            public int? EventID { get; set; }
        }

        private static readonly IDictionary<string, string> s_columns = new Dictionary<string, string>
        {
            ["Date"] = "vph_date",
            ["Number"] = "vph_number",
            ["Name"] = "vph_name",
        };

        /// <summary>
        /// Writes the call as a new history row and gives the call the row's id.
        /// </summary>
        public static void Add(StandardPhoneCall call)
        {
            var identity = call.CallerIdentity;
            // The date comes from the database clock, and the row's owner is the current
            // application user, not the identified person. A null identity leaves every identity
            // column null. k_idklienta gets the client itself or the person's client through
            // GetClientId, and ko_idosoby is set only for a client person. RETURNING hands back
            // the new vph_id, which Update later needs.
            call.ID = DbManager.ExecuteScalar<int>(
                "INSERT INTO tb_vphone_history (vph_date, vph_incoming, vph_number, vph_name, vph_event, vph_work, p_idpracownika, vph_identitytype, vph_identityid, k_idklienta, ko_idosoby) " +
                "VALUES (now(), {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}) RETURNING vph_id",
                call.IsIncoming, call.Number, identity?.Name, call.EventID, call.WorkID, ApplicationInfo.AllarenUserId,
                (int?)identity?.Type, identity?.ID, GetClientId(identity), identity?.Type == IdentityType.ClientPerson ? identity.ID : null);
        }

        /// <summary>
        /// Writes the call's identity and event into its history row.
        /// </summary>
        public static void Update(StandardPhoneCall call)
        {
            var identity = call.CallerIdentity;
            // call.ID.Value throws when the call has no id, so Add must run first. A null EventID
            // keeps the stored event through coalesce, but the identity columns are always
            // overwritten, so a null identity clears them. Date, direction, number and work stay
            // as Add wrote them.
            DbManager.ExecuteNonQuery(
                "UPDATE tb_vphone_history SET vph_name = {1}, vph_event = coalesce({2}, vph_event), vph_identitytype = {3}, vph_identityid = {4}, k_idklienta = {5}, ko_idosoby = {6} WHERE vph_id = {0}",
                call.ID.Value, identity?.Name, call.EventID, (int?)identity?.Type, identity?.ID, GetClientId(identity),
                identity?.Type == IdentityType.ClientPerson ? identity.ID : null);
        }

        public static IList<HistoryItem> GetList(HistoryFilter filter, string condition, ListSortData sort)
        {
            // Each filter clause is skipped when its value is null, so a null filter lists every
            // row; the ::integer and ::text casts give the null parameters a type.
            return DbManager.Execute<HistoryItem>(
                "SELECT vph_id AS \"ID\", vph_date AS \"Date\", vph_incoming AS \"Incoming\", vph_number AS \"Number\", vph_name AS \"Name\", vph_event AS \"EventID\" " +
                "FROM tb_vphone_history WHERE ({0}::integer IS NULL OR p_idpracownika = {0}) AND ({1}::integer IS NULL OR k_idklienta = {1}) " +
                "AND ({2}::integer IS NULL OR ko_idosoby = {2}) AND ({3}::text IS NULL OR concat_ws(' ', vph_number, vph_name) ILIKE '%' || {3} || '%')" +
                ListSql.OrderBy(sort, s_columns, "vph_date DESC"),
                filter?.UserID, filter?.ClientID, filter?.ClientPersonID, string.IsNullOrEmpty(condition) ? null : condition);
        }

        /// <summary>
        /// For example, a client with ID 7 gives 7, and so does a client person whose connected
        /// client is 7; an employee or a null identity gives null.
        /// </summary>
        private static int? GetClientId(IdentityModel identity)
        {
            if (identity?.Type == IdentityType.Client)
                return identity.ID;
            return identity?.ConnectedObjectType == IdentityType.Client ? identity.ConnectedObjectID : null;
        }
    }
}
