/*
 * Resolves display names for messages from external senders. Each name is stored in the message's
 * bag and in a process-wide cache shared by every message with the same sender. FillDisplayNames
 * marks each message needing a name with an empty string and groups the senders by data type. It
 * then makes one ChatManager.GetSenderDisplayName call per type and writes the returned names
 * back. GetDisplayName looks in the bag first and then the cache; SetDisplayName writes both under
 * the cache lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VPhone.Framework;
using VPhone.Framework.Collections;
using VPhone.Resources;

namespace VPhone.Logic.Chat
{
	public class ChatDisplayProvider
	{
		private const string BagDisplayName = "_DisplayName";

		/// <summary>
		/// Keyed by external sender (data type, id). Each entry holds the name and the time it was
		/// stored, which pruning uses.
		/// </summary>
		private static readonly IDictionary<(ChatExternalSenderDataType, int)?, (string, DateTime)> s_displayNameCache = new Dictionary<(ChatExternalSenderDataType, int)?, (string, DateTime)>();
		private static DateTime s_lastClearTime = DateTime.Now;

		public static void FillDisplayNames(IEnumerable<ChatMessage> messages)
		{
			var d = new Dictionary<(ChatExternalSenderDataType, int), List<ChatMessage>>();

			foreach (var message in messages)
			{
				// A message is queued when no name is known, or when its sender is already queued
				// in this call, so every later message from a queued sender gets the looked-up
				// name. The empty string marks it as handled, so later GetDisplayName calls return
				// it instead of null.
				if (GetDisplayName(message) == null || (message.ExternalSender != null && d.ContainsKey(message.ExternalSender.Value)))
				{
					SetDisplayName(message, string.Empty);

					if (message.ExternalSender != null)
					{
						if (!d.TryGetValue(message.ExternalSender.Value, out List<ChatMessage> list))
						{
							list = new List<ChatMessage>();
							d.Add(message.ExternalSender.Value, list);
						}
						list.Add(message);
					}
				}
			}

			foreach (var group in d.GroupBy(x => x.Key.Item1))
			{
				var ids = group.Select(x => x.Key.Item2).ToArray();
				var displayNames = ChatManager.GetSenderDisplayName(group.Key, ids);
				// Senders missing from the result keep the empty string, both in the bag and in
				// the cache.
				foreach (var item in group.Where(x => displayNames.ContainsKey(x.Key.Item2)))
				{
					foreach (var message in item.Value)
					{
						SetDisplayName(message, displayNames[item.Key.Item2]);
					}
				}
			}
		}

		private static string GetDisplayName(ChatMessage message)
		{
			string displayName = message.Bag[BagDisplayName] as string;
			if (displayName == null)
			{
				lock (s_displayNameCache)
				{
					if (message.ExternalSender != null && s_displayNameCache.TryGetValue(message.ExternalSender, out var x))
					{
						displayName = x.Item1;
					}
				}
				if (displayName != null)
				{
					message.Bag[BagDisplayName] = displayName;
				}
			}
			return displayName;
		}

		private static void SetDisplayName(ChatMessage message, string displayName)
		{
			message.Bag[BagDisplayName] = displayName;

			lock (s_displayNameCache)
			{
				var now = DateTime.Now;

				if (message.ExternalSender != null)
				{
					s_displayNameCache[message.ExternalSender] = (displayName, now);
				}

				// Pruning runs only above 1000 entries and at most once per 5 minutes, and drops
				// entries stored more than 5 minutes ago. Example: with 1001 entries and a last
				// prune 6 minutes back, every entry older than 5 minutes is removed.
				if (s_displayNameCache.Count > 1000)
				{
					if ((now - s_lastClearTime).TotalMinutes > 5)
					{
						s_displayNameCache.RemoveRange(s_displayNameCache.Where(x => (now - x.Value.Item2).TotalMinutes > 5).Select(x => x.Key));
						s_lastClearTime = now;
					}
				}
			}
		}
	}
}
