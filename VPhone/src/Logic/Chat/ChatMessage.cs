/*
 * Represents one chat message. It is either composed locally and pending until Send, or built from
 * stored content that may carry a header block between two "---" separator lines naming an
 * external client or person sender. Send routes the text through ChatManager under the
 * conversation's lock. It then fills in the id and time, moves the local member's read marker, and
 * notifies the conversation and the chat. Display names for external senders come from
 * ChatDisplayProvider and are kept in the message's Bag, a small key-value list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Framework;
using VPhone.Logic.Chat.Identities;
using VPhone.Logic.Chat.Sources;
using VPhone.Resources;

namespace VPhone.Logic.Chat
{
	public class ChatMessage
	{
		/// <summary>
		/// Created on first Bag access, so messages that never store anything allocate no bag.
		/// </summary>
		private ChatMessageBag _bag;

		private string _senderDisplayName;

		public ChatConversation Conversation { get; }

		public ChatUserIdentity Sender { get; }

		public string SenderDisplayName => _senderDisplayName ?? GetDisplayName();
		public int? Id { get; private set; }
		public DateTime? SendDateTime { get; private set; }

		public string Message { get; }

		public ChatMessageStatus Status { get; private set; }

		public bool IsPublic { get; set; }

		public bool IsLocalSave { get; set; }

		public ChatMessageFormat Format { get; }

		/// <summary>
		/// Set only by the stored-content constructor, when the header names a client or person.
		/// </summary>
		public (ChatExternalSenderDataType, int)? ExternalSender { get; }

		public ChatMessageBag Bag => _bag ?? (_bag = new ChatMessageBag());

		internal ChatMessage(ChatConversation conversation, string message, ChatMessageFormat format)
		{
			AllarenGuard.ArgumentNotNull(conversation, nameof(conversation));
			AllarenGuard.ArgumentNotNull(message, nameof(message));

			Conversation = conversation;
			Sender = conversation.Chat.UserIdentity;
			Message = message;
			Status = ChatMessageStatus.Pending;
			Format = format;
		}

		private const string Separator = "---\n";
		/// <summary>
		/// Length of Separator; the parsing offsets depend on the two matching.
		/// </summary>
		private const int SeparatorLength = 4;

		/// <summary>
		/// Content is split only when the separator occurs at least twice; with a single occurrence
		/// the whole text is the message.
		/// </summary>
		internal ChatMessage(ChatConversation conversation, ChatUserIdentity sender, DateTime dateTime, string messageContent, int id, bool isPublic, ChatMessageFormat format)
		{
			AllarenGuard.ArgumentNotNull(conversation, nameof(conversation));
			AllarenGuard.ArgumentNotNull(sender, nameof(sender));

			Conversation = conversation;
			Sender = sender;
			SendDateTime = dateTime;

			if (messageContent == null)
			{
				Message = string.Empty;
			}
			else if (messageContent.Contains(Separator)
				&& messageContent.IndexOf(Separator, StringComparison.Ordinal) != messageContent.LastIndexOf(Separator, StringComparison.Ordinal))
			{
				// Example: ---\nclient:12\n---\nHello gives start 4 and end 14, so the header is
				// client:12 and Message is Hello, taken from index 18. In the header, lines
				// without ':' are dropped, a repeated key keeps its first value, and only the
				// piece after the first ':' is kept.
				var start = messageContent.IndexOf(Separator, StringComparison.Ordinal) + SeparatorLength;
				var end = messageContent.LastIndexOf(Separator, StringComparison.Ordinal);
				var dic = messageContent.Substring(start, end - start)
					.Split('\n')
					.Where(x => !string.IsNullOrEmpty(x))
					.Select(item => item.Split(':'))
					.Where(s => s.Length > 1)
					.GroupBy(s => s[0])
					.ToDictionary(g => g.Key, g => g.First()[1]);

				if (dic.TryGetValue("client", out string clientId))
				{
					ExternalSender = (ChatExternalSenderDataType.Client, AllarenDataHelper.TryParseDefault<int>(clientId));
				}

				// Checked after client, so person wins when both keys appear.
				if (dic.TryGetValue("person", out string personId))
				{
					ExternalSender = (ChatExternalSenderDataType.ClientPerson, AllarenDataHelper.TryParseDefault<int>(personId));
				}

				Message = messageContent.Substring(end + SeparatorLength, messageContent.Length - end - SeparatorLength);
			}
			else
			{
				Message = messageContent;
			}

			// Sent when the sender is the chat's own user, otherwise Received.
			Status = conversation.Chat.UserIdentity.Id == sender.Id ? 
				ChatMessageStatus.Sent : 
				ChatMessageStatus.Received;
			Id = id;

			IsPublic = isPublic;
			Format = format;
		}

		/// <summary>
		/// Messages without an external sender use the sender's name. External ones use the bag's
		/// "_DisplayName" entry, the key ChatDisplayProvider writes, and run a one-message lookup
		/// when it is missing. An empty name falls back to the sender's name.
		/// </summary>
		public string GetDisplayName()
		{
			if (ExternalSender == null)
			{
				return Sender.DisplayName;
			}
			else
			{
				var displayName = Bag["_DisplayName"] as string;
				if (displayName != null)
				{
					return AllarenDataHelper.FirstNotNullOrEmpty(new[] { displayName, Sender.DisplayName });
				}

				ChatDisplayProvider.FillDisplayNames(new[] { this });
				return AllarenDataHelper.FirstNotNullOrEmpty(new[] { Bag["_DisplayName"] as string, Sender.DisplayName });
			}
		}

		public void Send()
		{
			lock (Conversation.SynchRoot)
			{
				// Status leaves Pending only after a successful send, so a second call throws.
				if (Status != ChatMessageStatus.Pending)
				{
					throw new InvalidOperationException();
				}

				ChatMessageSendInfo sendInfo;
				// AllConversationId routes to the direct channel, which is fetched or created first.
				// Positive ids are existing conversations. Anything else sends directly to the first
				// other member.
				if (Conversation.Id == ChatConversation.AllConversationId)
				{
					// отправка сообщения в личный чат
					var conversationId = ChatManager.GetOrCreateDirectChannel(null, new List<string> { "all" });
					sendInfo = ChatManager.SendMessage(conversationId, Sender.Id, Message, Format);
				}
				else if (Conversation.Id > 0)
				{
					sendInfo = ChatManager.SendMessage(Conversation.Id.Value, Sender.Id, Message, Format);
				}
				else
				{
					var receiverId = Conversation.MemberIdentities.FirstOrDefault(x => x.Id != Sender.Id)?.Id;
					sendInfo = ChatManager.SendDirectMessage(Sender.Id, receiverId, Message, Format);
				}

				SendDateTime = sendInfo.SendDateTime;
				Id = sendInfo.Id;
				Status = ChatMessageStatus.Sent;

				// Moves the local member's read marker to the new message id and time.
				var member = Conversation.LocalMember;
				if (member != null)
				{
					member.LastReadMessageId = Id;
					member.LastReadMessageDateTime = sendInfo.SendDateTime;
				}

				Conversation.InternalOnSendMessage(sendInfo);

				// Auto-publish reuses the new id, and IsPublic takes the provider's result.
				if (Conversation.IsObjectConnected && ApplicationInfo.GetChatObjectAutoPublicMessage)
				{
					IsPublic = ChatManager.PublishMessage(sendInfo.Id);
				}
			}

			// Raised after the lock is released.
			Conversation.Chat.InternalCallMessageSend(this);
		}
	}

	/// <summary>
	/// Key-value store kept as a list of pairs and searched linearly; a missing key reads as null.
	/// </summary>
	public class ChatMessageBag
	{
		private List<(string, object)> _data;

		public object this[string key]
		{
			get
			{
				var index = IndexOf(key);
				return index < 0 ? null : _data[index].Item2;
			}
			set
			{
				// Assigning null removes the key, so a stored value is never null.
				if (value == null)
				{
					var index = IndexOf(key);
					if (index >= 0)
						_data.RemoveAt(index);
				}
				else
				{
					var index = IndexOf(key);
					if (index >= 0)
						_data[index] = (key, value);
					else
					{
						// The list is created on the first non-null assignment; IndexOf treats a
						// missing list as having no keys.
						if (_data == null)
							_data = new List<(string, object)>();

						_data.Add((key, value));
					}
				}
			}
		}


		private int IndexOf(string key)
		{
			if (_data != null)
			{
				for (var i = 0; i < _data.Count; i++)
				{
					if (_data[i].Item1 == key)
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
