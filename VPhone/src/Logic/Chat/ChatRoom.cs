/*
 * Holds one user's chat state: the user and group lists are read from ChatManager once at
 * construction, and loaded conversations live in a dictionary keyed by id under a single lock.
 * LoadConversations creates or refreshes entries from conversation models. CheckForNewMessages
 * passes LastMessageId to the source, groups the returned messages by conversation, loads any
 * conversation not yet known and inserts the messages there. The two methods call each other, but
 * the inner call always passes a concrete id, so the recursion stops after one level. Events are
 * raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Framework;
using VPhone.Logic.Chat.Identities;
using VPhone.Logic.Chat.Sources;

namespace VPhone.Logic.Chat
{
    /// <summary>
    /// The chat of one user: the identities (users and groups), the user's conversations with
    /// their loaded messages, and the special views (unread, saved notes).
    /// </summary>
    public class ChatRoom
    {
        /// <summary>
        /// Guards m_conversations; the special unread and saved conversations are kept outside it.
        /// </summary>
        private readonly object m_locker = new object();
        private readonly Dictionary<int, ChatConversation> m_conversations = new Dictionary<int, ChatConversation>();

        public ChatUserIdentity UserIdentity { get; }
        public IDictionary<int, ChatUserIdentity> Users { get; }
        public IList<IChatIdentity> Identities { get; }
        public IEnumerable<IChatIdentity> ActiveIdentities => Identities.Where(x => x.IsActive);

        public ChatConversation UnReadConversation { get; }
        public ChatConversation SavedConversation { get; }

        public int? LastMessageId { get; internal set; }

        public IList<ChatConversation> Conversations
        {
            // Returns a copy taken under the lock, so callers can enumerate it while other threads
            // add conversations.
            get { lock (m_locker) return m_conversations.Values.ToList(); }
        }

        public int NewMessageCount => Conversations.Sum(x => x.NewMessageCount);

        /// <summary>
        /// The newest unread message of each conversation, newest first.
        /// </summary>
        public IEnumerable<ChatMessage> TopNewMessages => Conversations
            .Select(x => x.LastNewMessage)
            .Where(x => x != null)
            .OrderByDescending(x => x.Id);

        public event EventHandler<EventArgs<ChatMessage>> MessageReceived;
        public event EventHandler MessageRead;
        public event EventHandler<EventArgs<ChatMessage>> MessageSend;
        public event EventHandler ConversationsChanged;

        public ChatRoom(int userId)
        {
            var users = ChatManager.GetUserList();
            // ToDictionary throws ArgumentException if the source lists the same user id twice.
            Users = users.ToDictionary(x => x.Id);
            UserIdentity = Users.TryGetValueDefault(userId);
            if (UserIdentity == null)
                throw new UserException(ResourcesClasses.ExceptionNames.ChatUserException);

            // Users come first, then groups; the list is read-only.
            Identities = users.Cast<IChatIdentity>().Concat(ChatManager.GetGroupList()).ToList().AsReadOnly();

            // These two are not in m_conversations, so Conversations, NewMessageCount and
            // TopNewMessages leave them out.
            UnReadConversation = new ChatConversation(this, ChatConversation.UnReadConversationId);
            SavedConversation = new ChatConversation(this, ChatConversation.MyNotesConversationId);
        }

        public ChatConversation GetConversation(int conversationId)
        {
            lock (m_locker)
                return m_conversations.TryGetValueDefault(conversationId);
        }

        /// <summary>
        /// Loads the conversation (all of the user's when null) from the source and refreshes the
        /// ones loaded; the messages of the user's conversations since the last known one are
        /// loaded on the first call.
        /// </summary>
        public void LoadConversations(int? conversationId)
        {
            // A single-element array limits the request to one conversation; null passes no
            // filter.
            var models = ChatManager.GetConversationList(UserIdentity.Id, conversationId == null ? null : new[] { conversationId.Value });
            var changed = false;
            lock (m_locker)
            {
                foreach (var model in models)
                {
                    var conversation = m_conversations.TryGetValueDefault(model.Id);
                    if (conversation == null)
                    {
                        conversation = new ChatConversation(this, model.Id);
                        m_conversations.Add(model.Id, conversation);
                        changed = true;
                    }
                    // Uses |= rather than ||, so both refreshes run even when changed is already
                    // true.
                    changed |= conversation.InternalRefreshInfo(model);
                    changed |= conversation.InternalRefreshMemberInfos();
                }
            }

            // Only a full load made while LastMessageId is still null pulls messages, and it runs
            // after the lock is released.
            if (conversationId == null && LastMessageId == null)
                CheckForNewMessages(null);

            if (changed)
                ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the messages newer than the last known one into their conversations.
        /// </summary>
        public IList<ChatMessage> CheckForNewMessages(int? messageId)
        {
            var models = ChatManager.GetNewMessages(UserIdentity.Id, LastMessageId);
            var result = new List<ChatMessage>();
            // For example, messages in conversations 5, 5 and 7 give two groups: two messages for
            // 5 and one for 7.
            foreach (var group in models.GroupBy(x => x.ConversationId))
            {
                var conversation = GetConversation(group.Key);
                if (conversation == null)
                {
                    // If the source still does not return this conversation, its messages are
                    // dropped.
                    LoadConversations(group.Key);
                    conversation = GetConversation(group.Key);
                }
                if (conversation != null)
                    result.AddRange(conversation.InternalInsertMessages(group));
            }

            // Rebuilds the unread view from the new messages of every loaded conversation.
            lock (m_locker)
                UnReadConversation.RefreshUnRead(m_conversations.Values.SelectMany(x => x.NewMessages).ToList());

            // Messages with any other status are returned but raise no event.
            foreach (var message in result.Where(x => x.Status == ChatMessageStatus.Received))
                MessageReceived?.Invoke(this, new EventArgs<ChatMessage>(message));

            return result;
        }

        public void CheckForSavedMessages()
        {
            // Saved history is reloaded only after it has been loaded once.
            if (SavedConversation.AnyMessagesLoaded)
                SavedConversation.LoadSavedHistory();
        }

        public void SetConversationStatusChanged(int conversationId)
        {
            var conversation = GetConversation(conversationId);
            if (conversation == null)
                return;
            conversation.SetStatusChanged();
            if (conversation.InternalRefreshMemberInfos())
                ConversationsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The direct conversation of the user and the other user, created when there is none.
        /// </summary>
        public ChatConversation GetOrCreateDirectConversation(int userId)
        {
            // A conversation with oneself has this single member; otherwise the other user's id is
            // added as a string.
            var members = new List<string> { UserIdentity.FullId };
            if (userId != UserIdentity.Id)
                members.Add(userId.ToString());

            var id = ChatManager.GetOrCreateDirectChannel(null, members);
            // This puts the channel into the dictionary; GetConversation gives null if the source
            // does not list it.
            LoadConversations(id);
            return GetConversation(id);
        }

        /// <summary>
        /// Lets code elsewhere in the assembly raise the room's events.
        /// </summary>
        internal void InternalCallMessageRead()
        {
            MessageRead?.Invoke(this, EventArgs.Empty);
        }

        internal void InternalCallMessageSend(ChatMessage message)
        {
            MessageSend?.Invoke(this, new EventArgs<ChatMessage>(message));
        }
    }
}
