using System.Linq;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App
{
    /// <summary>
    /// What the user's VPhone asks the app to open (its "open in Allaren" actions): NOTIFY on
    /// "lc_allaren_&lt;user id&gt;" as "&lt;command&gt; [value][,key:value...]", the keys being the
    /// old core's record kinds (1 client, 11 employee, 35 client's person, 206 event). The record
    /// opens as the app's commands open records; a new one (create_...) has the id 0.
    /// </summary>
    static class VPhoneRequests
    {
        private static readonly (int Key, eDataType Type)[] s_kinds = { (1, eDataType.Klient), (11, eDataType.Pracownicy), (35, eDataType.KlientOsoba), (206, eDataType.Zdarzenie) };

        private static string s_channel;

        /// <summary>
        /// Listens for the user signed in now: called at login and again at a switch of user, whose
        /// channel takes the place of the one before.
        /// </summary>
        public static void Listen(int userId)
        {
            if (s_channel == null)
                DbManager.NotifyManager.Notification += (s, e) =>
                {
                    var record = e.Channel == s_channel ? GetRecord(e.Message) : null;
                    if (record != null)
                        AllarenUIManager.Post(() => AllarenUIManager.ShowRecord(record));
                };
            s_channel = "lc_allaren_" + userId;
            DbManager.NotifyManager.ListenAsync(s_channel);
        }

        /// <summary>
        /// The record asked for, or null when the request names no record kind known here.
        /// </summary>
        internal static RecordInfo GetRecord(string message)
        {
            var words = message.Split(new[] { ' ' }, 2);
            var data = (words.Length > 1 ? words[1] : "").Split(',').Skip(1).Select(x => x.Split(':'))
                .Where(x => x.Length == 2 && int.TryParse(x[0], out _) && int.TryParse(x[1], out _))
                .Select(x => (Key: int.Parse(x[0]), Value: int.Parse(x[1]))).ToList();
            int key;
            switch (words[0])
            {
                case "show": key = data.FirstOrDefault().Key; break;
                case "create_client": case "add_client_number": key = 1; break;
                case "create_client_person": case "add_client_person_number": key = 35; break;
                case "create_event": key = 206; break;
                default: return null;
            }
            var kind = s_kinds.FirstOrDefault(x => x.Key == key);
            return kind.Key == 0 ? null : new RecordInfo(kind.Type, data.FirstOrDefault(x => x.Key == key).Value);
        }
    }
}
