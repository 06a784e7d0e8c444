/*
 * Plain data types for the chat: the two kinds of identity a conversation can name as members, and
 * the rows for conversations, conversation members, channel info and messages that the chat source
 * fills. A user identity answers Contains by comparing ids. A group answers it from MemberIds, or
 * for any id when its type is All. Their FullId strings are the same member strings that
 * conversations keep in MembersArray and that the SQL membership test builds.
 */
using System;
using System.Linq;
using VPhone.Logic.Chat.Identities;

namespace VPhone.Logic.Chat.Sources
{
    /// <summary>
    /// A user of the chat. FullId is the user's id as text.
    /// </summary>
    public class ChatUserIdentity : IChatIdentity
    {
        public int Id { get; set; }
        /// <summary>
        /// A user's FullId is the bare id, e.g. Id 42 gives "42", which matches the user entry the
        /// SQL builds with {0}::text.
        /// </summary>
        public string FullId => Id.ToString();
        public string Login { get; set; }
        public string DisplayName { get; set; }
        public string Department { get; set; }
        public bool IsActive { get; set; }

        public string Code => Login;
        public string Name => DisplayName;
        public IdentityType Type => IdentityType.User;

        /// <summary>
        /// A user contains only itself.
        /// </summary>
        public bool Contains(int memberId) => memberId == Id;

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// A group of users. FullId is "g" and the group's id; "all" stands for every user.
    /// </summary>
    public class ChatGroupIdentity : IChatIdentity
    {
        public const string AllFullId = "all";

        public int Id { get; set; }
        /// <summary>
        /// An All group yields "all" whatever its Id; any other gives "g" plus the id, so Id 7
        /// becomes "g7".
        /// </summary>
        public string FullId => Type == IdentityType.All ? AllFullId : "g" + Id;
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public IdentityType Type { get; set; } = IdentityType.Group;
        /// <summary>
        /// Starts as an empty array, so a group built without members contains nobody.
        /// </summary>
        public int[] MemberIds { get; set; } = new int[0];

        /// <summary>
        /// For the All type the member list is not consulted and every id matches.
        /// </summary>
        public bool Contains(int memberId) => Type == IdentityType.All || MemberIds.Contains(memberId);

        public override string ToString() => Name;
    }

    public class ChatConversationModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsChannel { get; set; }
        public int? ObjectDataType { get; set; }
        public int? ObjectId { get; set; }
        /// <summary>
        /// Member FullId strings; empty by default rather than null.
        /// </summary>
        public string[] MembersArray { get; set; } = new string[0];
        public int? FirstMessageId { get; set; }
        public int? LastMessageId { get; set; }
        /// <summary>
        /// The reading user's last read message id, null when that user has no
        /// chat_conversation_user row.
        /// </summary>
        public int? LastSeenMessageId { get; set; }
        public bool WithNotifications { get; set; }
        /// <summary>Bit 1 set: the conversation is inactive.</summary>
        public int Flag { get; set; }
    }

    public class ChatConversationMemberModel
    {
        public int UserId { get; set; }
        public int? LastReadMessageId { get; set; }
        public DateTime? LastReadMessageDateTime { get; set; }
    }

    public class ChatConversationInfoModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string[] MembersArray { get; set; } = new string[0];
        public bool IsActive { get; set; }
    }

    public class ChatMessageModel
    {
        public int Id { get; set; }
        public int ConversationId { get; set; }
        public int SenderId { get; set; }
        public DateTime SendDateTime { get; set; }
        public string Message { get; set; }
        public bool IsPublic { get; set; }
        public ChatMessageFormat Format { get; set; }
    }
}
