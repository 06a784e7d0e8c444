/*
 * Result of a send: the assigned message id, the conversation id and the send time.
 * ChatMessage.Send copies the id and time onto the message.
 */
using System;

namespace VPhone.Logic.Chat.Sources
{
	public struct ChatMessageSendInfo
	{
		public int Id { get; }
		public int ConversationId { get; }
		public DateTime SendDateTime { get; }

		public ChatMessageSendInfo(int conversationId, int messageId, DateTime sendDateTime)
		{
			Id = messageId;
			ConversationId = conversationId;
			SendDateTime = sendDateTime;
		}
	}
}
