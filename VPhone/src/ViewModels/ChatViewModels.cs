/*
 * Binds a ChatRoom to the chat windows. ChatRoomViewModel subscribes to the room's events and
 * rebuilds its conversation and member lists through CallOnUIThread. It keeps one
 * ChatConversationViewModel per conversation, so a draft message and the selection survive each
 * rebuild. Each conversation view model turns its messages into a single HTML page in HtmlText,
 * rebuilding it after sending or when the room reports a message. The search phrase and user
 * filter are stored in fields and reapplied on every refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using VPhone.Commands;
using VPhone.Logic.Chat;
using VPhone.Logic.Chat.Sources;

namespace VPhone.ViewModels
{
    /// <summary>
    /// The chat room: its conversations (searchable by a phrase), the active users (searchable by
    /// name) and the conversation shown.
    /// </summary>
    public class ChatRoomViewModel : MyViewModelBase
    {
        private readonly ChatRoom m_room;
        /// <summary>
        /// Entries are added on first use and never removed, so every refresh returns the same view
        /// model for a conversation.
        /// </summary>
        private readonly Dictionary<ChatConversation, ChatConversationViewModel> m_viewModels = new Dictionary<ChatConversation, ChatConversationViewModel>();
        private string m_phrase;
        private string m_user;

        private IList<ChatConversationViewModel> _conversations;
        public IList<ChatConversationViewModel> Conversations
        {
            get { return _conversations; }
            private set { SetValue(() => Conversations, ref _conversations, value); }
        }

        private IList<ChatMemberViewModel> _members;
        public IList<ChatMemberViewModel> Members
        {
            get { return _members; }
            private set { SetValue(() => Members, ref _members, value); }
        }

        private ChatConversationViewModel _selectedConversation;
        public ChatConversationViewModel SelectedConversation
        {
            get { return _selectedConversation; }
            set { SetValue(() => SelectedConversation, ref _selectedConversation, value); }
        }

        private ICommand _searchPhraseCommand;
        /// <summary>
        /// An empty or null phrase lifts the filter and shows every conversation of the room.
        /// </summary>
        public ICommand SearchPhraseCommand => _searchPhraseCommand ?? (_searchPhraseCommand = new RelayCommand<string>(phrase =>
        {
            m_phrase = phrase;
            RefreshConversations();
        }));

        private ICommand _searchUserCommand;
        /// <summary>
        /// The text is kept in m_user and the member list is rebuilt at once; an empty text shows
        /// every active user.
        /// </summary>
        public ICommand SearchUserCommand => _searchUserCommand ?? (_searchUserCommand = new RelayCommand<string>(user =>
        {
            m_user = user;
            RefreshMembers();
        }));

        public ChatRoomViewModel(ChatRoom room)
        {
            m_room = room;
            // Each handler does its work through CallOnUIThread, so the bound lists and pages are
            // replaced there.
            m_room.ConversationsChanged += (s, e) => CallOnUIThread(RefreshConversations);
            // A received or sent message rebuilds only the page of its own conversation.
            m_room.MessageReceived += (s, e) => CallOnUIThread(() => GetViewModel(e.Value.Conversation).RefreshMessages());
            m_room.MessageSend += (s, e) => CallOnUIThread(() => GetViewModel(e.Value.Conversation).RefreshMessages());

            // Both lists start unfiltered because m_phrase and m_user are still null.
            RefreshConversations();
            RefreshMembers();
        }

        /// <summary>
        /// Opens the direct conversation with the user, creating it when there is none.
        /// </summary>
        public void GetOrCreateDirectConversation(int userId)
        {
            // The list is rebuilt before selecting, so a newly created conversation is already in
            // Conversations when it becomes SelectedConversation; a null result leaves the
            // selection as it was.
            var conversation = m_room.GetOrCreateDirectConversation(userId);
            RefreshConversations();
            if (conversation != null)
                SelectedConversation = GetViewModel(conversation);
        }

        private ChatConversationViewModel GetViewModel(ChatConversation conversation)
        {
            if (!m_viewModels.TryGetValue(conversation, out var viewModel))
                m_viewModels[conversation] = viewModel = new ChatConversationViewModel(conversation);
            return viewModel;
        }

        private void RefreshConversations()
        {
            IEnumerable<ChatConversation> conversations = m_room.Conversations;
            if (!string.IsNullOrEmpty(m_phrase))
            {
                // The found keys are conversation ids; while a phrase is set, conversations
                // without an Id can never match.
                var found = ChatManager.Search(m_room.UserIdentity.Id, m_phrase);
                conversations = conversations.Where(x => x.Id.HasValue && found.ContainsKey(x.Id.Value));
            }
            // A new list is assigned each time, so a bound view gets a whole replacement.
            Conversations = conversations.Select(GetViewModel).ToList();
        }

        private void RefreshMembers()
        {
            // Only ChatUserIdentity entries are listed. The match is a case-insensitive substring
            // in the current culture, e.g. "an" matches "Anna". A null DisplayName counts as
            // empty, so it matches only when there is no filter.
            Members = m_room.ActiveIdentities.OfType<ChatUserIdentity>()
                .Where(x => string.IsNullOrEmpty(m_user) || (x.DisplayName ?? "").IndexOf(m_user, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Select(x => new ChatMemberViewModel(x))
                .ToList();
        }
    }

    /// <summary>
    /// One conversation: its messages as a page for the browser, the message being written and the
    /// actions on the conversation.
    /// </summary>
    public class ChatConversationViewModel : MyViewModelBase
    {
        /// <summary>
        /// Whether messages are sent as plain text (otherwise as Markdown); shared by all
        /// conversations.
        /// </summary>
        public static bool IsMessageFormatText { get; set; } = true;

        public ChatConversation Model { get; }

        public string Title => Model.Title;

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetValue(() => Message, ref _message, value); }
        }

        private string _htmlText;
        public string HtmlText
        {
            get { return _htmlText; }
            private set { SetValue(() => HtmlText, ref _htmlText, value); }
        }

        private ICommand _sendCommand;
        public ICommand SendCommand => _sendCommand ?? (_sendCommand = new RelayCommand(delegate
        {
            // The format is read from the shared flag when the message is sent, not when it is
            // typed.
            var message = Model.CreateMessage(Message, IsMessageFormatText ? ChatMessageFormat.Text : ChatMessageFormat.Markdown);
            // The text is already in the created message, so the box is cleared before sending;
            // whitespace-only text or a read-only conversation disables the command.
            Message = null;
            message.Send();
            RefreshMessages();
        }, () => !string.IsNullOrWhiteSpace(Message) && !Model.IsReadOnly));

        private ICommand _markAsReadCommand;
        public ICommand MarkAsReadCommand => _markAsReadCommand ?? (_markAsReadCommand = new RelayCommand(
            () => Model.MarkAsRead(), () => Model.NewMessageCount > 0));

        private ICommand _leaveConversationCommand;
        /// <summary>
        /// Allowed only for a channel whose Id is greater than zero.
        /// </summary>
        public ICommand LeaveConversationCommand => _leaveConversationCommand ?? (_leaveConversationCommand = new RelayCommand(
            () => Model.LeaveConversation(), () => Model.IsChannel && Model.Id > 0));

        /// <summary>
        /// A link clicked in the messages opens in the system's browser.
        /// </summary>
        private ICommand _navigateCommand;
        public ICommand NavigateCommand => _navigateCommand ?? (_navigateCommand = new RelayCommand<Uri>(
            uri => Process.Start(uri.AbsoluteUri), uri => uri != null && uri.IsAbsoluteUri));

        public ChatConversationViewModel(ChatConversation model)
        {
            Model = model;
            // The page is built at once, so HtmlText is set as soon as the view model exists.
            RefreshMessages();
        }

        public void RefreshMessages()
        {
            // Each message becomes a div: bold encoded sender, date in the short "g" pattern of
            // the current culture, a line break, then the body. Html bodies go in as they are;
            // others are encoded and their newlines turned into breaks, e.g. "a<b\nc" becomes
            // "a&lt;b<br/>c". A missing send date leaves the date empty.
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>");
            foreach (var message in Model.Messages)
            {
                html.Append("<div><b>").Append(WebUtility.HtmlEncode(message.SenderDisplayName)).Append("</b> ")
                    .Append(WebUtility.HtmlEncode(message.SendDateTime?.ToString("g") ?? "")).Append("<br/>")
                    .Append(message.Format == ChatMessageFormat.Html
                        ? message.Message
                        : WebUtility.HtmlEncode(message.Message).Replace("\n", "<br/>"))
                    .Append("</div>");
            }
            // HtmlText is replaced by the whole page, never appended to.
            HtmlText = html.Append("</body></html>").ToString();
        }
    }

    /// <summary>
    /// A chat user on the member list.
    /// </summary>
    public class ChatMemberViewModel : MyViewModelBase
    {
        public ChatUserIdentity Identity { get; }

        /// <summary>
        /// The name shown on the member list, read from the identity each time.
        /// </summary>
        public string Name => Identity.DisplayName;

        public ChatMemberViewModel(ChatUserIdentity identity)
        {
            Identity = identity;
        }
    }
}
