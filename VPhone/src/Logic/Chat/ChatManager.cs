/*
 * Static entry point for chat data. Each method passes its arguments unchanged to one
 * ChatSourceProvider instance, created by the static field initializer, and returns that
 * provider's result. No caching or checking happens here, so the behaviour of every call lies in
 * the provider.
 */
using System.Collections.Generic;
using VPhone.Logic.Chat.Sources;

namespace VPhone.Logic.Chat
{
	public static class ChatManager
	{
		/// <summary>
		/// Single shared provider behind every method; the class keeps no other state.
		/// </summary>
		private static readonly IChatSourceProvider s_sourceProvider = new ChatSourceProvider();

		public static IList<ChatUserIdentity> GetUserList()
		{
			return s_sourceProvider.GetUserList();
		}

		public static IList<ChatGroupIdentity> GetGroupList()
		{
			return s_sourceProvider.GetGroupList();
		}

		/// <summary>
		/// Optional arguments go through as given, so their defaults (null ids, content included,
		/// withNonActive false) reach the provider unchanged.
		/// </summary>
		public static IList<ChatConversationModel> GetConversationList(int userId, int[] conversationIds = null, bool returnMessageContent = true, bool withNonActive = false)
		{
			return s_sourceProvider.GetConversationList(userId, conversationIds, returnMessageContent, withNonActive);
		}

		public static IList<ChatConversationMemberModel> GetConversationMemberList(int conversationId)
		{
			return s_sourceProvider.GetConversationMemberList(conversationId);
		}

		public static IList<ChatConversationInfoModel> GetAllChannels()
		{
			return s_sourceProvider.GetAllChannels();
		}

		public static IDictionary<int, int[]> Search(int userId, string filter)
		{
			return s_sourceProvider.Search(userId, filter);
		}

		public static int CreateChannel(string title, int? recordType, int? recordId, IList<string> identities)
		{
			return s_sourceProvider.CreateChannel(title, recordType, recordId, identities);
		}

		public static bool EditChannel(int conversationId, string title, IList<string> identities)
		{
			return s_sourceProvider.EditChannel(conversationId, title, identities);
		}

		/// <summary>
		/// ChatMessage.Send calls this with a null title and the single identity "all" when sending
		/// to the all-users conversation. It then sends to the returned conversation id.
		/// </summary>
		public static int GetOrCreateDirectChannel(string title, IList<string> identities)
		{
			return s_sourceProvider.GetOrCreateDirectChannel(title, identities);
		}

		public static bool EditDirectChannel(int conversationId, string title)
		{
			return s_sourceProvider.EditDirectChannel(conversationId, title);
		}

		public static bool MarkAsRead(int conversationId, int userId, int lastMessageId)
		{
			return s_sourceProvider.MarkAsRead(conversationId, userId, lastMessageId);
		}

		/// <summary>
		/// ChatMessage.Send calls this right after sending to an object-connected conversation when
		/// auto-publish is on, and stores the returned bool in IsPublic.
		/// </summary>
		public static bool PublishMessage(int messageId)
		{
			return s_sourceProvider.PublishMessage(messageId);
		}

		public static bool UnPublishMessage(int messageId)
		{
			return s_sourceProvider.UnPublishMessage(messageId);
		}

		/// <summary>
		/// receiverId is null when ChatMessage.Send finds no conversation member other than the
		/// sender.
		/// </summary>
		public static ChatMessageSendInfo SendDirectMessage(int senderId, int? receiverId, string message, ChatMessageFormat format)
		{
			return s_sourceProvider.SendDirectMessage(senderId, receiverId, message, format);
		}

		/// <summary>
		/// The returned send info supplies the id and send time that ChatMessage.Send copies onto
		/// the message.
		/// </summary>
		public static ChatMessageSendInfo SendMessage(int conversationId, int senderId, string message, ChatMessageFormat format)
		{
			return s_sourceProvider.SendMessage(conversationId, senderId, message, format);
		}

		public static bool SaveMessage(int userId, int messageId)
		{
			return s_sourceProvider.SaveMessage(userId, messageId);
		}

		public static bool UnSaveMessage(int userId, int messageId)
		{
			return s_sourceProvider.UnSaveMessage(userId, messageId);
		}

		public static bool ActivateChannels(int[] channelIds)
		{
			return s_sourceProvider.ActivateChannels(channelIds);
		}

		public static bool DeactivateChannels(int[] channelIds)
		{
			return s_sourceProvider.DeactivateChannels(channelIds);
		}

		public static IList<ChatMessageModel> GetNewMessages(int userId, int? lastMessageId)
		{
			return s_sourceProvider.GetNewMessages(userId, lastMessageId);
		}

		public static IList<ChatMessageModel> GetMessages(int conversationId, int? fromId, int toId, int? count)
		{
			return s_sourceProvider.GetMessages(conversationId, fromId, toId, count);
		}

		public static IList<ChatMessageModel> GetSavedMessages(int userId)
		{
			return s_sourceProvider.GetSavedMessages(userId);
		}

		public static bool LeaveConversation(int conversationId, int userId)
		{
			return s_sourceProvider.LeaveConversation(conversationId, userId);
		}

		public static bool RestoreConversation(int conversationId, int userId)
		{
			return s_sourceProvider.RestoreConversation(conversationId, userId);
		}

		/// <summary>
		/// ChatDisplayProvider calls this once per data type with all queued ids. Ids missing from
		/// the returned dictionary keep an empty display name.
		/// </summary>
		public static IDictionary<int, string> GetSenderDisplayName(ChatExternalSenderDataType dataType, int[] ids)
		{
			return s_sourceProvider.GetSenderDisplayName(dataType, ids);
		}
	}
}
