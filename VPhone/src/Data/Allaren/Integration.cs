using System.Collections.Generic;
using System.Linq;

namespace VPhone.Data.Allaren
{
    /// <summary>
    /// Opens records in the Allaren app of the same user: each request goes by NOTIFY on channel
    /// "lc_allaren_&lt;user id&gt;" as "&lt;command&gt; [value][,key:value...]", with the keys of
    /// VPhone's own "call" command (1 client, 11 employee, 35 client's person, 206 event, 218
    /// object). The app listens on that channel for its signed-in user and opens the record.
    /// </summary>
    public static class Integration
    {
        private const int ClientKey = 1;
        private const int EmployeeKey = 11;
        private const int ClientPersonKey = 35;
        private const int EventKey = 206;

        public static void ShowAllarenDialog(int dataType, int id) => Send("show", null, (dataType, id));

        public static void ShowClientAllarenDialog(int clientId) => Send("show", null, (ClientKey, clientId));

        public static void ShowEmployeeAllarenDialog(int employeeId) => Send("show", null, (EmployeeKey, employeeId));

        public static void ShowEventAllarenDialog(int eventId) => Send("show", null, (EventKey, eventId));

        public static void ShowClientCreateAllarenDialog(string number) => Send("create_client", number);

        public static void ShowClientNewPhoneNumerAllarenDialog(int clientId, string number) => Send("add_client_number", number, (ClientKey, clientId));

        public static void ShowClientPersonCreateAllarenDialog(int clientId, string number) => Send("create_client_person", number, (ClientKey, clientId));

        public static void ShowClientPersonNewPhoneNumberAllarenDialog(int clientPersonId, string number) => Send("add_client_person_number", number, (ClientPersonKey, clientPersonId));

        /// <summary>
        /// A new event for the call (its history id), with the client and person when known.
        /// </summary>
        public static void ShowEventCreateAllarenDialog(int callId, int? clientId, int? clientPersonId)
        {
            var data = new List<(int, int)>();
            if (clientId != null)
                data.Add((ClientKey, clientId.Value));
            if (clientPersonId != null)
                data.Add((ClientPersonKey, clientPersonId.Value));
            Send("create_event", callId.ToString(), data.ToArray());
        }

        private static void Send(string command, string value, params (int Key, int Value)[] data)
        {
            var fields = new[] { value ?? string.Empty }.Concat(data.Select(x => $"{x.Key}:{x.Value}"));
            var message = command + " " + string.Join(",", fields);
            DbManager.ExecuteScalar<object>("SELECT pg_notify({0}, {1})", $"lc_allaren_{ApplicationInfo.AllarenUserId}", message);
        }
    }
}
