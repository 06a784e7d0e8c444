using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Framework;
using VPhone.Framework.Collections;
using VPhone.Logic.Chat.Identities;
using VPhone.Logic.Chat.Sources;
using VPhone.Settings;

// ReSharper disable once CheckNamespace
namespace VPhone.Logic.Chat
{
    public class ChatConversation
    {
        private readonly object m_locker = new object();
        private readonly List<ChatMessage> m_messages = new List<ChatMessage>();

        public const int UnReadConversationId = -1;
        public const int AllConversationId = -2;
        public const int MyNotesConversationId = -3;

        private readonly ChatRoom m_owner;
        private readonly IDictionary<string, IChatIdentity> m_membersDictionary;
        private readonly IDictionary<int, ChatConversationMember> m_memberInfosDictionary;

        private int? _id;
        private ChatConversationObjectData _objectData;
        private string _title;
        private bool _isChannel;

        private int? _firstMessageId;
        private int? _lastMessageId;
        private int? _lastSeenMessageId;
        private bool m_withNotifications;
        private bool _needRefreshMemberInfos = true;
        private readonly ChatConversationMember _localMember;

        private IList<IChatIdentity> m_membersReadonly;
        private IList<ChatConversationMember> m_memberInfosReadOnly;
        private IList<ChatMessage> m_messagesReadOnly;

        private string m_shortTitle;
        private string m_fullTitle;

        private int _newMessagesCount;
        private int _newMessageSinceLastStartCount;

        internal ChatRoom Chat => m_owner;
        internal object SynchRoot => m_locker;

        public int? Id { get { lock (m_locker) return _id; } }
        public ChatConversationObjectData ChatObjectData { get { lock (m_locker) return _objectData; } }

        public int? FirstMessageId { get { lock (m_locker) return _firstMessageId; } }
        public int? LastMessageId { get { lock (m_locker) return _lastMessageId; } }
        public int? LastSeenMessageId { get { lock (m_locker) return _lastSeenMessageId; } }
        public bool WithNotifications
        {
            get { lock (m_locker) return m_withNotifications; }
            set { lock (m_locker) m_withNotifications = value; }
        }

        public IList<IChatIdentity> MemberIdentities { get { lock (m_locker) return m_membersReadonly ?? (m_membersReadonly = m_membersDictionary.Values.ToList().AsReadOnly()); } }
        public IList<ChatConversationMember> MemberInfos { get { lock (m_locker) return m_memberInfosReadOnly ?? (m_memberInfosReadOnly = m_memberInfosDictionary.Values.ToList().AsReadOnly()); } }
        public ChatConversationMember LocalMember { get { lock (m_locker) return _localMember; } }

        public IList<ChatMessage> Messages { get { lock (m_locker) return m_messagesReadOnly ?? (m_messagesReadOnly = m_messages.AsReadOnly()); } }
        public bool AllHistoryLoaded
        {
            get
            {
                lock (m_locker)
                {
                    if (!_id.HasValue)
                        return true;
                    if (IsSaved)
                        return true;

                    // History counts as complete when there is no server id, when the conversation
                    // is saved notes, when the server reports no first message, or when that first
                    // message is already loaded.
                    return !_firstMessageId.HasValue || m_messages.Any(x => x.Id == _firstMessageId.Value);
                }
            }
        }

        /// <summary>
        /// Nazwa konwersacji (Dla użytkowników zaleca się używać ShortTitle.)
        /// </summary>
        public string Title { get { lock (m_locker) return _title; } set { lock (m_locker) _title = value; } }
        /// <summary>
        /// Skrócona nazwa konwersacji do pokazywania jej na liście konwersacji.
        /// </summary>
        public string ShortTitle { get { lock (m_locker) return m_shortTitle; } }
        /// <summary>
        /// Pełna nazwa konwersacji.
        /// </summary>
        public string FullTitle { get { lock (m_locker) return m_fullTitle; } }

        public ChatMessage LastSentMessage
        {
            get
            {
                lock (m_locker)
                    return m_messages
                        .Where(x => x.Status != ChatMessageStatus.Pending)
                        .OrderByDescending(x => x.Id.Value)
                        .FirstOrDefault();
            }
        }
        public DateTime? LastSentMessageDateTime => LastSentMessage?.SendDateTime;
        public ChatMessage LastSentOrPendingMessage
        {
            get
            {
                lock (m_locker)
                    return m_messages
                        .OrderByDescending(x => x.Id ?? int.MaxValue)
                        .FirstOrDefault();
            }
        }

        public int NewMessageCount { get { lock (m_locker) return _newMessagesCount; } }
        public int NewMessageSinceLastStartCount { get { lock (m_locker) return _newMessageSinceLastStartCount; } }

        public IEnumerable<ChatMessage> NewMessages
        {
            get
            {
                lock (m_locker)
                {
                    // Iteration holds the lock across yields, so the lock is kept until
                    // enumeration ends. This throws if LocalMember is null.
                    var lastId = LocalMember.LastReadMessageId;
                    var messages = lastId == null ? m_messages : m_messages.Where(x => x.Id > lastId.Value);

                    foreach (var item in messages)
                        yield return item;
                }
            }
        }
        public ChatMessage LastNewMessage
        {
            get
            {
                lock (m_locker)
                {
                    if (_lastMessageId != null)
                    {
                        var last = LastSentMessage;
                        var lastRead = LocalMember?.LastReadMessageId;
                        if (last != null && (lastRead == null || last.Id > lastRead))
                            return last;
                    }
                }

                return null;
            }
        }

        public bool AnyMessagesLoaded { get; set; }
        public bool IsChannel { get { lock (m_locker) return _isChannel; } }

        public bool IsObjectConnected { get; private set; }
        public bool IsUnRead { get; private set; }
        public bool IsAll { get; private set; }
        public bool IsSaved { get; private set; }
        public bool IsObbeVio { get; private set; }
        public bool IsPrivate { get; private set; }
        public bool IsGeneral { get; private set; }
        public bool IsDirect { get; private set; }
        public bool IsDirectTwoUsers { get; private set; }
        public bool IsReadOnly { get; private set; }

        #region Ctor

        internal ChatConversation(ChatRoom chat, ICollection<string> identityIds) : this(chat, null, identityIds) { }
        internal ChatConversation(ChatRoom chat, int conversationId) : this(chat, conversationId, null) { }

        /// <summary>
        /// Members are taken only from chat.Identities, so unknown ids are dropped silently. The
        /// local user becomes a member-info entry only if found in chat.Users.
        /// </summary>
        private ChatConversation(ChatRoom chat, int? conversationId, ICollection<string> identityIds)
        {
            AllarenGuard.ArgumentNotNull(chat, nameof(chat));

            m_owner = chat;
            _id = conversationId;

            var identityIdsSet = identityIds?.ToHashSet();
            m_membersDictionary = identityIdsSet != null ? chat.Identities.Where(x => identityIdsSet.Contains(x.FullId)).ToDictionary(x => x.FullId) : new Dictionary<string, IChatIdentity>();

            var dic = new Dictionary<int, ChatConversationMember>();
            var localUserId = chat.UserIdentity.Id;
            var localUser = chat.Users.TryGetValueDefault(localUserId);
            if (localUser != null)
            {
                _localMember = new ChatConversationMember(this, localUser);
                dic.Add(localUserId, _localMember);
            }
            m_memberInfosDictionary = dic;

            ResetCache();
        }

        #endregion

        // Creatings
        public ChatMessage CreateMessage(string message, ChatMessageFormat format)
        {
            AllarenGuard.ArgumentNotNull(message, nameof(message));

            lock (m_locker)
            {
                var chatMessage = new ChatMessage(this, message, format);
                m_messages.Add(chatMessage);
                ResetCache();

                return chatMessage;
            }
        }

        public bool MarkAsRead()
        {
            var any = false;

            lock (m_locker)
            {
                if (!_id.HasValue) return false;
                if (m_messages.Count == 0) return false;
                // Marking is skipped while any message is pending, because the marker must point
                // at a server-assigned Id. The OrderByDescending below also relies on every Id
                // having a value.
                if (m_messages.Any(x => x.Status == ChatMessageStatus.Pending)) return false;

                var last = m_messages.OrderByDescending(x => x.Id.Value).First();
                // If the newest message has status Sent, no server read mark is made, and the call
                // returns false.
                if (last.Status == ChatMessageStatus.Sent) return false;

                var localMember = LocalMember;
                // A lifted comparison with a null LastReadMessageId is false, so a member without
                // a marker proceeds to mark.
                if (localMember?.LastReadMessageId >= last.Id) return false;

                any = ChatManager.MarkAsRead(_id.Value, Chat.UserIdentity.Id, last.Id.Value);
                if (any)
                {
                    if (localMember != null)
                        localMember.LastReadMessageId = last.Id;
                }

                // The count is recomputed even when the server call returned false.
                // InternalCallMessageRead runs outside the lock and on every path that reaches it.
                ResetNewMessageCountCache();
            }

            Chat.InternalCallMessageRead();
            return any;
        }

        public bool SwitchNotifications()
        {
            // The flag flips only when the server call succeeds. Turning notifications off leaves
            // the conversation on the server, and turning them on restores it.
            var result = WithNotifications ? LeaveConversation() : RestoreNotifications();
            if (result)
                WithNotifications = !WithNotifications;

            return result;
        }

        public bool LeaveConversation()
        {
            // Throws if LocalMember is null, that is, when the local user was missing from
            // chat.Users at construction.
            return _id != null && ChatManager.LeaveConversation(_id.Value, LocalMember.UserIdentity.Id);
        }
        private bool RestoreNotifications()
        {
            return _id != null && ChatManager.RestoreConversation(_id.Value, LocalMember.UserIdentity.Id);
        }

        /// <summary>
        /// Pages backwards from just below the oldest loaded Id, or from _lastMessageId when
        /// nothing is loaded yet. Without an explicit start, 25 messages are fetched. For example,
        /// an oldest loaded Id of 120 requests up to Id 119.
        /// </summary>
        public bool LoadMoreHistory(int? firstMessageToLoadId = null)
        {
            if (!AnyMessagesLoaded)
                AnyMessagesLoaded = true;

            lock (m_locker)
            {
                if (_id == null) return false;
                // Saved notes reload their whole list instead of paging.
                if (IsSaved) return LoadSavedHistory();
                if (_lastMessageId == null) return false;

                var last = m_messages
                    .Where(x => x.Id.HasValue)
                    .OrderBy(x => x.Id.Value)
                    .FirstOrDefault();

                var firstId = last != null ? last.Id.Value - 1 : _lastMessageId.Value;
                var messages = ChatManager.GetMessages(_id.Value, firstMessageToLoadId, firstId, firstMessageToLoadId == null ? 25 : (int?)null);
                return InternalInsertMessages(messages).Count > 0;
            }
        }

        /// <summary>
        /// These saved-notes methods mutate m_messages without taking m_locker.
        /// </summary>
        public void ClearSavedHistory()
        {
            if (!IsSaved)
                return;

            AnyMessagesLoaded = false;
            m_messages.Clear();
            m_messagesReadOnly = null;
        }
        public bool RemoveSavedMessage(ChatMessage message)
        {
            if (!IsSaved)
                return false;

            return m_messages.Remove(message);
        }
        public bool LoadSavedHistory()
        {
            if (!IsSaved)
                return false;

            m_messages.Clear();
            var messages = ChatManager.GetSavedMessages(Chat.UserIdentity.Id);
            return InternalInsertMessages(messages).Count > 0;
        }

        // Internals

        internal void InternalBindToDb(int conversationId)
        {
            lock (m_locker)
            {
                // A conversation can be bound to a database id only once; rebinding throws.
                if (_id != null)
                    throw new InvalidOperationException();

                _id = conversationId;
            }
        }
        internal bool InternalRefreshInfo(ChatConversationModel model)
        {
            var result = false;
            var isTitleChanged = false;

            lock (m_locker)
            {
                // Object data is set only when both fields are present, and it is never cleared by
                // a later model without them.
                if (model.ObjectId != null && model.ObjectDataType != null)
                    _objectData = new ChatConversationObjectData(model.ObjectId.Value, model.ObjectDataType.Value);

                _isChannel = model.IsChannel;
                isTitleChanged = _title != model.Title;
                _title = model.Title;
                _firstMessageId = model.FirstMessageId;
                _lastMessageId = model.LastMessageId;
                _lastSeenMessageId = model.LastSeenMessageId;
                m_withNotifications = model.WithNotifications;
                // The server's last-seen id overwrites the local read marker, even when it is
                // lower or null.
                if (LocalMember != null)
                    LocalMember.LastReadMessageId = _lastSeenMessageId;

                foreach (var memberIdentity in model.MembersArray)
                {
                    if (m_membersDictionary.TryGetValueDefault(memberIdentity) == null)
                    {
                        var newIdentity = m_owner.Identities.FirstOrDefault(x => x.FullId == memberIdentity);
                        if (newIdentity != null)
                        {
                            m_membersDictionary.Add(memberIdentity, newIdentity);
                            result = true;
                        }
                    }
                }
                // Removal runs only when counts differ, so a swap of one member for another of
                // equal count is caught only if the add loop above changed the count.
                if (model.MembersArray.Length != m_membersDictionary.Count)
                {
                    foreach (var key in m_membersDictionary.Keys.Where(x => model.MembersArray.All(y => y != x)).ToList())
                        m_membersDictionary.Remove(key);

                    result = true;
                }
                if (result)
                    ResetCache();

                if (isTitleChanged)
                    ResetTitleCache();
            }

            return result | isTitleChanged;
        }
        internal bool InternalRefreshMemberInfos()
        {
            // Member infos are fetched from the server only after SetStatusChanged, or once at
            // start.
            if (!_needRefreshMemberInfos) return false;
            if (Id == null) return false;

            var memberInfos = ChatManager.GetConversationMemberList(Id.Value);
            var result = false;

            foreach (var item in memberInfos)
            {
                var info = m_memberInfosDictionary.TryGetValueDefault(item.UserId);
                if (info == null)
                {
                    var identity = Chat.Users.TryGetValueDefault(item.UserId);
                    if (identity == null)
                        continue;

                    info = new ChatConversationMember(this, identity);
                    m_memberInfosDictionary.Add(item.UserId, info);

                    result = true;
                }

                if (info.LastReadMessageId != item.LastReadMessageId)
                {
                    info.LastReadMessageId = item.LastReadMessageId;
                    info.LastReadMessageDateTime = item.LastReadMessageDateTime;

                    result = true;
                }
            }
            // Removal also drops the local member's entry when the server list lacks it, while
            // _localMember itself stays set.
            if (memberInfos.Count != m_memberInfosDictionary.Count)
            {
                foreach (var key in m_memberInfosDictionary.Keys.Where(x => memberInfos.All(y => y.UserId != x)).ToList())
                    m_memberInfosDictionary.Remove(key);

                result = true;
            }
            if (result)
                ResetCache();

            _needRefreshMemberInfos = false;
            return result;
        }
        internal void SetStatusChanged()
        {
            lock (m_locker)
                _needRefreshMemberInfos = true;
        }

        internal IList<ChatMessage> InternalInsertMessages(IEnumerable<ChatMessageModel> messages)
        {
            lock (m_locker)
            {
                var @new = new List<ChatMessage>();
                // Existing Ids seed the set so reloaded pages do not duplicate messages. Messages
                // from senders missing in chat.Users are skipped, but their Id stays in the set.
                var dic = Messages.Select(x => x.Id).Where(x => x.HasValue).ToHashSet();

                foreach (var item in messages)
                {
                    if (dic.Add(item.Id))
                    {
                        var senderId = item.SenderId;
                        var sender = m_owner.Users.TryGetValueDefault(senderId);
                        if (sender != null)
                        {
                            var message = new ChatMessage(this, sender, item.SendDateTime, item.Message, item.Id, item.IsPublic, item.Format);
                            @new.Add(message);

                            m_messages.Add(message);
                            if (!_firstMessageId.HasValue || item.Id < _firstMessageId.Value)
                                _firstMessageId = item.Id;
                            if (!_lastMessageId.HasValue || item.Id > _lastMessageId.Value)
                                _lastMessageId = item.Id;
                        }
                    }
                }
                // The room's LastMessageId is raised to this batch's maximum when that is higher
                // than the current value.
                if (@new.Count > 0 && !(m_owner.LastMessageId >= @new.Max(x => x.Id)))
                    m_owner.LastMessageId = @new.Max(x => x.Id);

                var localMember = LocalMember;
                if (localMember != null)
                {
                    // Messages the local user sent count as read, so the marker advances to the
                    // newest of them. A null marker makes the comparison false, so it is not set
                    // from null.
                    var last = @new.Where(x => x.Sender.FullId == localMember.UserIdentity.FullId && x.Id != null).OrderByDescending(x => x.Id.Value).FirstOrDefault();
                    if (last != null && last.Id > localMember.LastReadMessageId)
                    {
                        localMember.LastReadMessageId = last.Id;
                        localMember.LastReadMessageDateTime = last.SendDateTime;
                    }
                }

                if (@new.Count > 0)
                    ResetCache();

                return @new;
            }
        }
        internal void InternalOnSendMessage(ChatMessageSendInfo sendInfo)
        {
            lock (m_locker)
            {
                if (!_id.HasValue)
                {
                    // The first send creates the conversation on the server, so the returned id
                    // becomes both its first and last message id.
                    _id = sendInfo.ConversationId;
                    _firstMessageId = sendInfo.Id;
                    _lastMessageId = sendInfo.Id;
                }
                else
                {
                    _lastMessageId = _lastMessageId != null ? Math.Max(_lastMessageId.Value, sendInfo.Id) : sendInfo.Id;
                }

                ResetNewMessageCountCache();
            }
        }

        internal void RefreshUnRead(IList<ChatMessage> messages)
        {
            if (!IsUnRead)
                return;

            // The unread view rebuilds from the given list, keeping only messages of conversations
            // with notifications. The title shows the count, for example "Nieprzeczytane (3)".
            Title = "Nieprzeczytane";
            m_messages.Clear();
            if (messages.Count > 0)
            {
                foreach (var unread in messages.Where(x => x.Conversation.WithNotifications))
                    m_messages.Add(unread);

                Title += $" ({m_messages.Count})";
            }

            ResetCache();
        }

        private void ResetCache()
        {
            m_membersReadonly = null;
            m_memberInfosReadOnly = null;
            m_messagesReadOnly = null;

            ResetStatusCache();
            // ResetStatusCache must run before ResetTitleCache and ResetNewMessageCountCache,
            // because both read IsPrivate, IsAll, IsUnRead and IsSaved.
            ResetTitleCache();
            ResetNewMessageCountCache();
        }
        /// <summary>
        /// Full title precedence: explicit title, then "Moje notatki" for private, then "Wszyscy"
        /// for all, then other members' names in lines of five. Ordering is by Type descending,
        /// then Code. For example, seven other members give "A, B, C, D, E\nF, G".
        /// </summary>
        private void ResetTitleCache()
        {
            m_shortTitle = null;

            if (_title != null)
                m_fullTitle = _title;
            else if (IsPrivate)
                m_fullTitle = "Moje notatki";
            else if (IsAll)
                m_fullTitle = "Wszyscy";
            else
            {
                var titles = (LocalMember == null ? MemberIdentities : MemberIdentities.Where(x => x.FullId != LocalMember?.UserIdentity.FullId))
                    .OrderByDescending(x => x.Type)
                    .ThenBy(x => x.Code)
                    .Select((x, i) => new { Index = i, Value = x.Name })
                    .GroupBy(x => x.Index / 5)
                    .Select(x => x.Select(y => y.Value).ToList())
                    .ToList();

                m_fullTitle = string.Join("\n", titles.Select(x => string.Join(", ", x)));
            }

            // The else branches below run only when m_fullTitle is null, and the member-name
            // branch above always produces a string. So the code-based short title is reached only
            // in unusual states.
            if (_title != null)
                m_shortTitle = _title;
            else if (m_fullTitle != null)
                m_shortTitle = m_fullTitle;
            else
            {
                if (MemberIdentities.Count == 1 && MemberIdentities[0].FullId == LocalMember?.UserIdentity.FullId)
                    m_shortTitle = MemberIdentities[0].Code;
                else
                {
                    var identities = (LocalMember == null ? MemberIdentities : MemberIdentities.Where(x => x.FullId != LocalMember?.UserIdentity.FullId)).ToList();
                    m_shortTitle = identities.Count <= 1
                        ? identities.Select(x => x.Name).FirstOrDefault()
                        : string.Join(", ", identities.OrderByDescending(x => x.Type).ThenBy(x => x.Code).Select(x => x.Code));
                }
            }

            // A null or empty short title falls back to FullTitle, for example when the only other
            // member has no Name.
            if (string.IsNullOrEmpty(m_shortTitle))
                m_shortTitle = FullTitle;
        }
        private void ResetStatusCache()
        {
            IsObjectConnected = ChatObjectData != null;
            IsUnRead = Id == UnReadConversationId;
            IsSaved = Id == MyNotesConversationId;
            // Without parentheses, && binds tighter than ||. A conversation counts as "all" when
            // its single member is "all", or when its title is "#wszyscy" in any case, whatever
            // its members.
            IsAll = MemberIdentities.Count == 1 && MemberIdentities[0].FullId == "all" || Title?.ToLower() == "#wszyscy";
            // ObbeVio means not object-linked, not a channel, exactly two members, and the first
            // member's FullId is "0". It depends on member order, which follows the order of
            // chat.Identities or of insertion into the dictionary.
            IsObbeVio = !IsObjectConnected && !IsChannel && MemberIdentities.Count == 2 && MemberIdentities[0].FullId == "0";
            IsPrivate = !IsChannel && !IsObjectConnected && MemberIdentities.Count == 1 && MemberIdentities[0].FullId == LocalMember?.UserIdentity.FullId;
            IsGeneral = IsObbeVio || IsPrivate || IsUnRead || IsAll;
            IsDirect = !IsChannel && !IsObjectConnected && !IsGeneral;
            IsDirectTwoUsers = IsDirect && MemberIdentities.Count == 2 && MemberIdentities.Any(x => x.FullId == LocalMember?.UserIdentity.FullId);
            // A two-member conversation that includes FullId "0" is read-only even when "0" is not
            // listed first. Saved notes and the unread view are also always read-only.
            IsReadOnly = IsSaved || IsUnRead || (!IsObjectConnected && MemberIdentities.Count == 2 && MemberIdentities.Any(x => x.FullId == "0"));
        }
        /// <summary>
        /// Unread and saved views, and muted conversations, always report zero new messages. The
        /// since-last-start count is computed regardless, limited to messages sent after
        /// ChatSettings.LastUsedDateTime.
        /// </summary>
        private void ResetNewMessageCountCache()
        {
            if (IsUnRead || IsSaved || !WithNotifications)
            {
                _newMessagesCount = 0;
            }
            else
            {
                var lastId = LocalMember?.LastReadMessageId;
                // With no read marker, every loaded message counts as new. Messages with a null Id
                // never compare greater, so pending messages are excluded once a marker exists.
                _newMessagesCount = lastId == null ? m_messages.Count : m_messages.Count(x => x.Id > lastId.Value);
            }
            {
                var lastId = LocalMember?.LastReadMessageId;
                var date = ApplicationSettings.ChatSettings.LastUsedDateTime;
                _newMessageSinceLastStartCount = lastId == null ? m_messages.Count(x => x.SendDateTime > date) : m_messages.Count(x => x.Id > lastId.Value && x.SendDateTime > date);
            }
        }

        public class ChatConversationObjectData
        {
            public int DataType { get; }
            public int Id { get; }

            public ChatConversationObjectData(int id, int dataType)
            {
                Id = id;
                DataType = dataType;
            }
        }
    }
}
