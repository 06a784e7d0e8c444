/*
 * Links a user identity to a conversation and records how far that user has read. ChatMessage.Send
 * moves this read marker for the local member.
 */
using System;
using VPhone.Framework;
using VPhone.Logic.Chat.Sources;

namespace VPhone.Logic.Chat
{
	public class ChatConversationMember
	{
		public ChatConversation Conversation { get; }
		public ChatUserIdentity UserIdentity { get; }

		public int? LastReadMessageId { get; internal set; }
		public DateTime? LastReadMessageDateTime { get; internal set; }

		public bool ReadAllMessages
		{
			get
			{
				var lastMessage = Conversation.LastSentMessage;
				// True when there is no last sent message. If LastReadMessageId is null, the
				// lifted comparison is false, so a member who has read nothing still has unread
				// messages.
				return lastMessage == null || lastMessage.Id <= LastReadMessageId;
			}
		}

		internal ChatConversationMember(ChatConversation conversation, ChatUserIdentity userIdentity)
		{
			AllarenGuard.ArgumentNotNull(conversation, nameof(conversation));
			AllarenGuard.ArgumentNotNull(userIdentity, "user");

			Conversation = conversation;
			UserIdentity = userIdentity;
		}
	}
}
