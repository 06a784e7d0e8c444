/*
 * Reads and writes chat users, groups, conversations and messages with SQL through DbManager, and
 * maps the rows onto the chat models. Queries that depend on a user share ConversationOfUser,
 * which matches a conversation when its members array names the user's id, "all", or one of the
 * user's groups as "g" plus the group id. Writes that change conversations, messages, read state
 * or saved messages follow their statement with pg_notify on the matching channel, whatever the
 * row count was. Rows carrying comma-joined lists are read into private row classes first, then
 * split into arrays by SplitIds or SplitMembers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Data;
using VPhone.Logic.Chat.Identities;

namespace VPhone.Logic.Chat.Sources
{
    /// <summary>
    /// The chat kept in the program's PostgreSQL database (see Data/Sql/vphone.sql). Every change
    /// is announced by NOTIFY: "chat" with the message id, "chat_con" with the conversation id,
    /// "chat_stat" with the conversation id whose members' state changed and "chat_saved" with the
    /// user id whose saved messages changed.
    /// </summary>
    public class ChatSourceProvider : IChatSourceProvider
    {
        /// <summary>
        /// Shared head of the conversation queries. {0} is the reading user and selects that user's
        /// chat_conversation_user row, which supplies the read mark and the notification setting;
        /// notifications default to true when the row is missing. First and last message ids come
        /// from subqueries, so they are null for a conversation with no messages.
        /// </summary>
        private const string ConversationSelect =
            "SELECT c.id AS \"Id\", c.title AS \"Title\", c.is_channel AS \"IsChannel\", c.object_type AS \"ObjectDataType\", c.object_id AS \"ObjectId\", " +
            "array_to_string(c.members, ',') AS \"Members\", c.active AS \"IsActive\", " +
            "(SELECT min(m.id) FROM chat_message m WHERE m.conversation_id = c.id) AS \"FirstMessageId\", " +
            "(SELECT max(m.id) FROM chat_message m WHERE m.conversation_id = c.id) AS \"LastMessageId\", " +
            "u.last_read_message_id AS \"LastSeenMessageId\", coalesce(u.with_notifications, true) AS \"WithNotifications\" " +
            "FROM chat_conversation c LEFT JOIN chat_conversation_user u ON u.conversation_id = c.id AND u.user_id = {0} ";

        // Conversations of a user: those naming the user, one of the user's groups or everybody.
        private const string ConversationOfUser =
            "(c.members && (ARRAY[{0}::text, 'all'] || ARRAY(SELECT 'g' || group_id FROM chat_group_member WHERE user_id = {0})))";

        /// <summary>
        /// Column aliases match ChatMessageModel property names, so rows map straight onto it; the
        /// trailing space lets callers append a JOIN or a WHERE.
        /// </summary>
        private const string MessageSelect =
            "SELECT m.id AS \"Id\", m.conversation_id AS \"ConversationId\", m.sender_id AS \"SenderId\", m.send_date AS \"SendDateTime\", " +
            "m.content AS \"Message\", m.is_public AS \"IsPublic\", m.format AS \"Format\" FROM chat_message m ";

        public IList<ChatUserIdentity> GetUserList()
        {
            // A user is active only if the employee row is active and the chat right is set; a
            // missing rights row counts as no right through coalesce.
            return DbManager.Execute<ChatUserIdentity>(
                "SELECT p.p_idpracownika AS \"Id\", p.p_login AS \"Login\", concat_ws(' ', p.p_imie, p.p_nazwisko) AS \"DisplayName\", p.p_dzial AS \"Department\", " +
                "(p.p_czyaktywny AND coalesce(r.vpr_chat, false)) AS \"IsActive\" FROM tb_pracownicy p " +
                "LEFT JOIN tb_vphone_rights r ON r.p_idpracownika = p.p_idpracownika ORDER BY p.p_nazwisko, p.p_imie");
        }

        public IList<ChatGroupIdentity> GetGroupList()
        {
            // Each group's members come back as one comma-joined text, which is null for a group
            // with no members and is split below.
            var groups = DbManager.Execute<GroupRow>(
                "SELECT g.id AS \"Id\", g.code AS \"Code\", g.name AS \"Name\", g.active AS \"IsActive\", " +
                "(SELECT string_agg(user_id::text, ',') FROM chat_group_member WHERE group_id = g.id) AS \"Members\" FROM chat_group g ORDER BY g.code");

            var result = groups.Select(x => new ChatGroupIdentity
            {
                Id = x.Id,
                Code = x.Code,
                Name = x.Name,
                IsActive = x.IsActive,
                MemberIds = SplitIds(x.Members),
            }).ToList();
            // An everybody group is put first. It has Id 0 and type All, so its FullId is "all",
            // and it does not come from chat_group.
            result.Insert(0, new ChatGroupIdentity { Code = "wszyscy", Name = "Wszyscy", IsActive = true, Type = IdentityType.All });
            return result;
        }

        /// <summary>
        /// A null conversationIds means no id filter; withNonActive false keeps only active
        /// conversations. Results are ordered by id.
        /// </summary>
        public IList<ChatConversationModel> GetConversationList(int userId, int[] conversationIds = null, bool returnMessageContent = true, bool withNonActive = false)
        {
            var rows = DbManager.Execute<ConversationRow>(ConversationSelect +
                "WHERE " + ConversationOfUser + " AND ({1}::integer[] IS NULL OR c.id = ANY({1})) AND ({2} OR c.active) ORDER BY c.id",
                userId, conversationIds, withNonActive);
            // ToModel turns the active column into Flag, so an inactive conversation gets Flag 2.
            return rows.Select(x => x.ToModel()).ToList();
        }

        public IList<ChatConversationMemberModel> GetConversationMemberList(int conversationId)
        {
            // Only users with a chat_conversation_user row appear. MarkAsRead and SetNotifications
            // create such rows, so a member who has done neither is absent.
            return DbManager.Execute<ChatConversationMemberModel>(
                "SELECT user_id AS \"UserId\", last_read_message_id AS \"LastReadMessageId\", last_read_date AS \"LastReadMessageDateTime\" " +
                "FROM chat_conversation_user WHERE conversation_id = {0}", conversationId);
        }

        public IList<ChatConversationInfoModel> GetAllChannels()
        {
            // Lists every channel regardless of user or active state, ordered by title;
            // conversations that are not channels are left out.
            return DbManager.Execute<ConversationRow>(
                "SELECT c.id AS \"Id\", c.title AS \"Title\", array_to_string(c.members, ',') AS \"Members\", c.active AS \"IsActive\" " +
                "FROM chat_conversation c WHERE c.is_channel ORDER BY c.title")
                .Select(x => new ChatConversationInfoModel { Id = x.Id, Title = x.Title, MembersArray = SplitMembers(x.Members), IsActive = x.IsActive })
                .ToList();
        }

        /// <summary>
        /// Conversations of the user whose messages contain the filter, with the ids of the
        /// messages found.
        /// </summary>
        public IDictionary<int, int[]> Search(int userId, string filter)
        {
            // Case-insensitive substring match with ILIKE. A null filter becomes empty, which
            // matches every message in the user's conversations. Any % or _ in the filter keeps
            // its ILIKE wildcard meaning.
            var rows = DbManager.Execute<SearchRow>(
                "SELECT m.conversation_id AS \"ConversationId\", string_agg(m.id::text, ',') AS \"Ids\" FROM chat_message m " +
                "JOIN chat_conversation c ON c.id = m.conversation_id WHERE " + ConversationOfUser + " AND m.content ILIKE '%' || {1} || '%' " +
                "GROUP BY m.conversation_id", userId, filter ?? string.Empty);
            // Conversations with no matching message have no entry in the dictionary.
            return rows.ToDictionary(x => x.ConversationId, x => SplitIds(x.Ids));
        }

        public int CreateChannel(string title, int? recordType, int? recordId, IList<string> identities)
        {
            // Inserts a channel whose members are the given FullId strings; the new id comes back
            // through RETURNING and is announced on chat_con.
            var id = DbManager.ExecuteScalar<int>(
                "INSERT INTO chat_conversation (title, is_channel, object_type, object_id, members) VALUES ({0}, true, {1}, {2}, {3}) RETURNING id",
                title, recordType, recordId, identities.ToArray());
            NotifyConversation(id);
            return id;
        }

        public bool EditChannel(int conversationId, string title, IList<string> identities)
        {
            // Replaces the whole members array. The change is announced even when no row has that
            // id.
            var result = DbManager.ExecuteNonQuery("UPDATE chat_conversation SET title = {1}, members = {2} WHERE id = {0}", conversationId, title, identities.ToArray()) > 0;
            NotifyConversation(conversationId);
            return result;
        }

        /// <summary>
        /// The direct (not channel, not linked to a record) conversation of exactly these members.
        /// </summary>
        public int GetOrCreateDirectChannel(string title, IList<string> identities)
        {
            // Removing duplicates and sorting makes the stored array the same for any order of the
            // same members, e.g. "5","3","5" becomes "3","5".
            var members = identities.Distinct().OrderBy(x => x).ToArray();
            // Containment both ways (@> and <@) means exactly the same set of members. If several
            // conversations match, the lowest id wins.
            var id = DbManager.ExecuteScalar<int?>(
                "SELECT id FROM chat_conversation WHERE NOT is_channel AND object_id IS NULL AND members @> {0} AND members <@ {0} ORDER BY id LIMIT 1", (object)members);
            if (id != null)
                return id.Value;

            // With no match, a new conversation is created, which is neither a channel nor linked
            // to a record, and it is announced.
            id = DbManager.ExecuteScalar<int>("INSERT INTO chat_conversation (title, members) VALUES ({0}, {1}) RETURNING id", title, members);
            NotifyConversation(id.Value);
            return id.Value;
        }

        public bool EditDirectChannel(int conversationId, string title)
        {
            var result = DbManager.ExecuteNonQuery("UPDATE chat_conversation SET title = {1} WHERE id = {0}", conversationId, title) > 0;
            NotifyConversation(conversationId);
            return result;
        }

        public bool MarkAsRead(int conversationId, int userId, int lastMessageId)
        {
            // Upsert on (conversation_id, user_id): the first read inserts the row and later reads
            // overwrite the id and the date. The id is stored as given, so passing a smaller id
            // moves the read mark back.
            var result = DbManager.ExecuteNonQuery(
                "INSERT INTO chat_conversation_user (conversation_id, user_id, last_read_message_id, last_read_date) VALUES ({0}, {1}, {2}, now()) " +
                "ON CONFLICT (conversation_id, user_id) DO UPDATE SET last_read_message_id = EXCLUDED.last_read_message_id, last_read_date = EXCLUDED.last_read_date",
                conversationId, userId, lastMessageId) > 0;
            // Read state is announced on chat_stat with the conversation id, not on chat_con.
            Notify("chat_stat", conversationId);
            return result;
        }

        /// <summary>
        /// Publishing and unpublishing send no notification.
        /// </summary>
        public bool PublishMessage(int messageId) => DbManager.ExecuteNonQuery("UPDATE chat_message SET is_public = true WHERE id = {0}", messageId) > 0;

        public bool UnPublishMessage(int messageId) => DbManager.ExecuteNonQuery("UPDATE chat_message SET is_public = false WHERE id = {0}", messageId) > 0;

        public bool ActivateChannels(int[] channelIds) => SetActive(channelIds, true);

        public bool DeactivateChannels(int[] channelIds) => SetActive(channelIds, false);

        private bool SetActive(int[] channelIds, bool active)
        {
            // A single UPDATE covers all ids and returns true if at least one row changed. Every
            // id in the array is then announced, including ids that matched no row.
            var result = DbManager.ExecuteNonQuery("UPDATE chat_conversation SET active = {1} WHERE id = ANY({0})", channelIds, active) > 0;
            foreach (var id in channelIds)
                NotifyConversation(id);
            return result;
        }

        /// <summary>
        /// To the direct conversation of the sender and the receiver (the sender's own notes when
        /// there is no receiver).
        /// </summary>
        public ChatMessageSendInfo SendDirectMessage(int senderId, int? receiverId, string message, ChatMessageFormat format)
        {
            // With no receiver the member list holds only the sender, which gives a conversation
            // of one.
            var members = new List<string> { senderId.ToString() };
            if (receiverId != null)
                members.Add(receiverId.Value.ToString());
            // A null title is passed, so a newly created direct conversation has no title.
            return SendMessage(GetOrCreateDirectChannel(null, members), senderId, message, format);
        }

        public ChatMessageSendInfo SendMessage(int conversationId, int senderId, string message, ChatMessageFormat format)
        {
            // send_date is not supplied by the INSERT, so the id and the date come back through
            // RETURNING; First takes the single returned row.
            var row = DbManager.Execute<ChatMessageModel>(
                "INSERT INTO chat_message (conversation_id, sender_id, content, format) VALUES ({0}, {1}, {2}, {3}) " +
                "RETURNING id AS \"Id\", send_date AS \"SendDateTime\"", conversationId, senderId, message, (int)format).First();
            // New messages are announced on chat with the message id, not the conversation id.
            Notify("chat", row.Id);
            return new ChatMessageSendInfo(conversationId, row.Id, row.SendDateTime);
        }

        public bool SaveMessage(int userId, int messageId)
        {
            // ON CONFLICT DO NOTHING means saving an already saved message inserts nothing. That
            // call returns false but still notifies.
            var result = DbManager.ExecuteNonQuery("INSERT INTO chat_saved (user_id, message_id) VALUES ({0}, {1}) ON CONFLICT DO NOTHING", userId, messageId) > 0;
            Notify("chat_saved", userId);
            return result;
        }

        public bool UnSaveMessage(int userId, int messageId)
        {
            var result = DbManager.ExecuteNonQuery("DELETE FROM chat_saved WHERE user_id = {0} AND message_id = {1}", userId, messageId) > 0;
            Notify("chat_saved", userId);
            return result;
        }

        public IList<ChatMessageModel> GetNewMessages(int userId, int? lastMessageId)
        {
            // The start point is lastMessageId if given, otherwise the user's stored read mark,
            // otherwise 0. For example, a null lastMessageId with a read mark of 40 returns ids
            // above 40. Only the user's active conversations are searched, and results are ordered
            // by id across conversations.
            return DbManager.Execute<ChatMessageModel>(MessageSelect +
                "JOIN chat_conversation c ON c.id = m.conversation_id LEFT JOIN chat_conversation_user u ON u.conversation_id = c.id AND u.user_id = {0} " +
                "WHERE " + ConversationOfUser + " AND c.active AND m.id > coalesce({1}::integer, u.last_read_message_id, 0) ORDER BY m.id", userId, lastMessageId);
        }

        public IList<ChatMessageModel> GetMessages(int conversationId, int? fromId, int toId, int? count)
        {
            // The inner query takes the newest messages up to toId, at or above fromId when one is
            // given, at most count of them, newest first; the outer query puts them back in
            // ascending order. With ids 1 to 10, toId 8 and count 3 the result is 6, 7, 8. A null
            // count gives LIMIT NULL, which PostgreSQL treats as no limit.
            return DbManager.Execute<ChatMessageModel>(
                "SELECT * FROM (" + MessageSelect + "WHERE m.conversation_id = {0} AND m.id <= {2} AND ({1}::integer IS NULL OR m.id >= {1}) " +
                "ORDER BY m.id DESC LIMIT {3}) x ORDER BY \"Id\"", conversationId, fromId, toId, count);
        }

        public IList<ChatMessageModel> GetSavedMessages(int userId)
        {
            // Ordered by message id, not by when the message was saved.
            return DbManager.Execute<ChatMessageModel>(MessageSelect + "JOIN chat_saved s ON s.message_id = m.id WHERE s.user_id = {0} ORDER BY m.id", userId);
        }

        /// <summary>
        /// Leaving keeps the user in the conversation without notifications; restoring turns them
        /// on again.
        /// </summary>
        public bool LeaveConversation(int conversationId, int userId) => SetNotifications(conversationId, userId, false);

        public bool RestoreConversation(int conversationId, int userId) => SetNotifications(conversationId, userId, true);

        private bool SetNotifications(int conversationId, int userId, bool withNotifications)
        {
            // An upsert like MarkAsRead but touching only with_notifications, so an existing read
            // mark stays; a newly inserted row has no read mark.
            var result = DbManager.ExecuteNonQuery(
                "INSERT INTO chat_conversation_user (conversation_id, user_id, with_notifications) VALUES ({0}, {1}, {2}) " +
                "ON CONFLICT (conversation_id, user_id) DO UPDATE SET with_notifications = EXCLUDED.with_notifications",
                conversationId, userId, withNotifications) > 0;
            // Announced on chat_con because WithNotifications is part of the conversation list
            // row.
            NotifyConversation(conversationId);
            return result;
        }

        public IDictionary<int, string> GetSenderDisplayName(ChatExternalSenderDataType dataType, int[] ids)
        {
            // Client selects from the first table; any other data type uses the second table, with
            // the two name columns joined by a space.
            var query = dataType == ChatExternalSenderDataType.Client
                ? "SELECT k_idklienta AS \"Id\", k_nazwa AS \"Name\" FROM tb_klient WHERE k_idklienta = ANY({0})"
                : "SELECT ko_idosoby AS \"Id\", concat_ws(' ', ko_imie, ko_nazwisko) AS \"Name\" FROM tb_klientosoby WHERE ko_idosoby = ANY({0})";
            // Ids with no row are missing from the dictionary.
            return DbManager.Execute<NameRow>(query, ids).ToDictionary(x => x.Id, x => x.Name);
        }

        private static void NotifyConversation(int conversationId) => Notify("chat_con", conversationId);

        private static void Notify(string channel, int id)
        {
            // pg_notify takes a text payload, so the id is sent as its decimal string.
            DbManager.ExecuteScalar<object>("SELECT pg_notify({0}, {1})", channel, id.ToString());
        }

        private static int[] SplitIds(string ids)
        {
            // Null or empty text gives an empty array; any piece that is not an integer makes
            // int.Parse throw.
            return string.IsNullOrEmpty(ids) ? new int[0] : ids.Split(',').Select(int.Parse).ToArray();
        }

        private static string[] SplitMembers(string members)
        {
            return string.IsNullOrEmpty(members) ? new string[0] : members.Split(',');
        }

        private class GroupRow
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public bool IsActive { get; set; }
            public string Members { get; set; }
        }

        private class ConversationRow
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public bool IsChannel { get; set; }
            public int? ObjectDataType { get; set; }
            public int? ObjectId { get; set; }
            public string Members { get; set; }
            public bool IsActive { get; set; }
            public int? FirstMessageId { get; set; }
            public int? LastMessageId { get; set; }
            public int? LastSeenMessageId { get; set; }
            public bool WithNotifications { get; set; }

            /// <summary>
            /// Flag uses bit 1 (value 2) to mark an inactive conversation; active conversations get
            /// 0.
            /// </summary>
            public ChatConversationModel ToModel() => new ChatConversationModel
            {
                Id = Id,
                Title = Title,
                IsChannel = IsChannel,
                ObjectDataType = ObjectDataType,
                ObjectId = ObjectId,
                MembersArray = SplitMembers(Members),
                Flag = IsActive ? 0 : 1 << 1,
                FirstMessageId = FirstMessageId,
                LastMessageId = LastMessageId,
                LastSeenMessageId = LastSeenMessageId,
                WithNotifications = WithNotifications,
            };
        }

        private class SearchRow
        {
            public int ConversationId { get; set; }
            public string Ids { get; set; }
        }

        private class NameRow
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
