using System;

namespace VPhone
{
    public enum ChatStatus
    {
        None,
        Connecting,
        Connected,
        Lost,
    }
}
namespace VPhone
{
    /// <summary>
    /// Mirrors ChatStatus member for member, but the two are separate types and need a cast to
    /// convert.
    /// </summary>
    public enum DatabaseStatus
    {
        None,
        Connecting,
        Connected,
        Lost,
    }
}
namespace VPhone
{
    public interface IMainWindow
    {
        void GoToPage(VPhone.Views.ViewPageType page, object parameter);

        void RestoreWindow();

        void CloseWindow();
    }
}
namespace VPhone
{
    public interface IAllarenChat
    {
        VPhone.Logic.Chat.ChatRoom Room { get; }

        void OpenChat();

        void StartConversation(int userId);

        void LoadConversation(bool onThread, Nullable<int> conversationId);

        void SetConversationStatusChanged(int conversationId);

        void CheckForNewMessages(Nullable<int> messageId = default(Nullable<int>));

        void CheckForSavedMessages();
    }
}
namespace VPhone
{
    public interface IAllarenData
    {
        event System.EventHandler EmployeesChanged;

        System.Collections.Generic.IDictionary<int, VPhone.Models.EmployeeListModel> Employees { get; }

        void RefreshEmployees(bool onThread);
    }
}
namespace VPhone
{
    /// <summary>
    /// Extends IDisposable, so whoever owns the instance disposes it when done.
    /// </summary>
    public interface IAllarenVoip : System.IDisposable
    {
        event System.EventHandler PhoneCallStateChanged;

        event System.EventHandler PhoneCallEnded;

        Nullable<int> LastCallID { get; }

        VPhone.Logic.Voip.PhoneLine ActiveLine { get; }

        bool HasAnyLine { get; }

        bool IsActiveCall { get; }

        string UserDisplayName { get; }

        bool CanCreateConference { get; }

        bool CanAddParticipantToConference { get; }

        VPhone.Logic.Voip.PhoneLine CreatePhoneLine(VPhone.Model.VoipUserModel userModel);

        void OpenPhoneLine(VPhone.Logic.Voip.PhoneLine line);

        /// <summary>
        /// eventID and workID are optional and default to null. The IdentityModel overload takes
        /// the same pair.
        /// </summary>
        void Call(string number, Nullable<int> eventID = default(Nullable<int>), Nullable<int> workID = default(Nullable<int>));

        void Call(VPhone.Models.IdentityModel caller, Nullable<int> eventID = default(Nullable<int>), Nullable<int> workID = default(Nullable<int>));

        void TransferCall(string number);

        void TransferCall(VPhone.Models.IdentityModel caller);

        void CallSecretary(string number);

        void CallSecretary(VPhone.Models.IdentityModel caller);

        void CreateConferenceCall();

        void AddCallToConference(string number);

        void AddCallToConference(VPhone.Models.IdentityModel caller);

        void StartDtmf(int signal);

        void StopDtmf(int signal);
    }
}
namespace VPhone
{
    public enum VoipStatus
    {
        None,
        Loging,
        Logged,
        Error,
        Lost,
    }
}
namespace VPhone.Commands
{
    public interface ICommandBase : System.Windows.Input.ICommand
    {
        event System.EventHandler Executed;
    }
}
namespace VPhone.Controls
{
    /// <summary>
    /// On is 0, so default(AudioDeviceState) is On.
    /// </summary>
    public enum AudioDeviceState
    {
        On,
        Off,
    }
}
namespace VPhone.Controls
{
    public enum DeviceStatusControlType
    {
        Microphone,
        Speaker,
    }
}
namespace VPhone.Framework.DB
{
    public interface INotify
    {
        int Pid { get; }

        string Channel { get; }

        string Message { get; }

        VPhone.Framework.DB.NotifyTypeFlags Flags { get; }
    }
}
namespace VPhone.Framework.DB
{
    /// <summary>
    /// Each member is a distinct power of two so they combine with |. A new flag needs the next
    /// free bit, 64.
    /// </summary>
    [System.FlagsAttribute()]
    public enum NotifyTypeFlags
    {
        FromLocalBackend = 1,
        Async = 2,
        Forced = 4,
        MessageDuplicationPossible = 8,
        NonShared = 16,
        FromDependentRecord = 32,
    }
}
namespace VPhone.Framework.Data
{
    /// <summary>
    /// Unknown is 0, so an unset field reads Unknown rather than a real algorithm.
    /// </summary>
    public enum HashAlgorithmType
    {
        Unknown,
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512,
    }
}
namespace VPhone.Framework.IO
{
    public enum DataCacheStoreMode
    {
        Default,
        ForceToStoreInMemory,
        ForceToStoreInFile,
    }
}
namespace VPhone.Framework.Runtime
{
    /// <summary>
    /// Bit values match the Windows MINIDUMP_TYPE flags of MiniDumpWriteDump, so they must not be
    /// renumbered.
    /// </summary>
    [System.FlagsAttribute()]
    public enum MiniDumpOption : uint
    {
        /// <summary>
        /// Zero sets no bit, so HasFlag(Normal) is true for every value.
        /// </summary>
        Normal = 0,
        WithDataSegs = 1,
        WithFullMemory = 2,
        WithHandleData = 4,
        FilterMemory = 8,
        ScanMemory = 16,
        WithUnloadedModules = 32,
        WithIndirectlyReferencedMemory = 64,
        FilterModulePaths = 128,
        WithProcessThreadData = 256,
        WithPrivateReadWriteMemory = 512,
        WithoutOptionalData = 1024,
        WithFullMemoryInfo = 2048,
        WithThreadInfo = 4096,
        WithCodeSegs = 8192,
        WithoutAuxiliaryState = 16384,
        WithFullAuxiliaryState = 32768,
        WithPrivateWriteCopyMemory = 65536,
        IgnoreInaccessibleMemory = 131072,
        /// <summary>
        /// A mask of all eighteen bits above: 1 + 2 + ... + 131072 = 262143 (2^18 - 1). AND-ing a
        /// value with it drops any bit not listed here.
        /// </summary>
        ValidTypeFlags = 262143,
    }
}
namespace VPhone.Framework.Settings
{
    /// <summary>
    /// Provider of persistent settings.
    /// </summary>
    public interface ISettingsContextProvider
    {
        ISettingsContext CreateContext(string contextName);
    }
}
namespace VPhone.Framework.Threading
{
    public enum ApplicationMutexInstanceLevel
    {
        Local,
        Global,
    }
}
namespace VPhone.Logic
{
    public delegate void LogEventHandler(LogData log);
}
namespace VPhone.Logic
{
    public enum LogStatus
    {
        None,
        Success,
        Warning,
        Error,
    }
}
namespace VPhone.Logic.Chat
{
    public enum ChatExternalSenderDataType
    {
        Client,
        ClientPerson,
    }
}
namespace VPhone.Logic.Chat
{
    public enum ChatMessageFormat
    {
        Text,
        Markdown,
        Html,
        Other,
    }
}
namespace VPhone.Logic.Chat
{
    /// <summary>
    /// Pending is 0, so a status that was never set reads Pending.
    /// </summary>
    public enum ChatMessageStatus
    {
        Pending,
        Sent,
        Received,
    }
}
namespace VPhone.Logic.Chat.Identities
{
    /// <summary>
    /// Interface describing identity that can be selected on chat components.
    /// </summary>
    public interface IChatIdentity
    {
        int Id { get; }

        string FullId { get; }

        string Code { get; }

        string Name { get; }

        bool IsActive { get; }

        /// <summary>
        /// Uses the chat IdentityType (User, Group, All), not VPhone.Models.IdentityType.
        /// </summary>
        VPhone.Logic.Chat.Identities.IdentityType Type { get; }

        bool Contains(int memberId);
    }
}
namespace VPhone.Logic.Chat.Identities
{
    /// <summary>
    /// Types of user identity
    /// </summary>
    public enum IdentityType
    {
        User,
        Group,
        All,
    }
}
namespace VPhone.Logic.Chat.Sources
{
    /// <summary>
    /// Provider of chat data
    /// </summary>
    public interface IChatSourceProvider
    {
        /// <summary>
        /// Gets list of single user identities.
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatUserIdentity> GetUserList();
    
        /// <summary>
        /// Gets list of group user identities.
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatGroupIdentity> GetGroupList();
    
        /// <summary>
        /// Gets list of user conversations.
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatConversationModel> GetConversationList(int userId, int[] conversationIds = null, bool returnMessageContent = true, bool withNonActive = false);
    
        /// <summary>
        /// Gets list of conversation memeber identities.
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatConversationMemberModel> GetConversationMemberList(int conversationId);
    
        /// <summary>
        /// Gets all channels
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatConversationInfoModel> GetAllChannels();
    
        /// <summary>
        /// Searches the single identities.
        /// </summary>
        /// <returns>Conversation identifier which identity has been found in and found identity id or null. </returns>
        System.Collections.Generic.IDictionary<int, int[]> Search(int userId, string filter);
    
        /// <summary>
        /// Creates new chat channel
        /// </summary>
        int CreateChannel(string title, Nullable<int> recordType, Nullable<int> recordId, System.Collections.Generic.IList<string> identities);
    
        /// <summary>
        /// Changes title and selected member group
        /// </summary>
        bool EditChannel(int conversationId, string title, System.Collections.Generic.IList<string> identities);
    
        /// <summary>
        /// Gets or creates direct channel without any identity group
        /// </summary>
        int GetOrCreateDirectChannel(string title, System.Collections.Generic.IList<string> identities);
    
        /// <summary>
        /// Edits direct channel title
        /// </summary>
        bool EditDirectChannel(int conversationId, string title);
    
        /// <summary>
        /// Marks channel as read to specified message
        /// </summary>
        bool MarkAsRead(int conversationId, int userId, int lastMessageId);
    
        /// <summary>
        /// Marks message as published.
        /// </summary>
        bool PublishMessage(int messageId);
    
        /// <summary>
        /// Marks message as not published.
        /// </summary>
        bool UnPublishMessage(int messageId);

        /// <summary>
        /// Activates inactive channels so user will be able to restore them 
        /// (so they are publish and user will be able to see them in the main list)
        /// </summary>
        bool ActivateChannels(int[] channelIds);

        /// <summary>
        /// Deactivate active channels
        /// </summary>
        bool DeactivateChannels(int[] channelIds);
    
        /// <summary>
        /// Sends message to singe user.
        /// </summary>
        /// <returns>Message Id</returns>
        VPhone.Logic.Chat.Sources.ChatMessageSendInfo SendDirectMessage(int senderId, Nullable<int> receiverId, string message, VPhone.Logic.Chat.ChatMessageFormat format);
    
        /// <summary>
        /// Sends messages to conversation.
        /// </summary>
        /// <returns>Message Id</returns>
        VPhone.Logic.Chat.Sources.ChatMessageSendInfo SendMessage(int conversationId, int senderId, string message, VPhone.Logic.Chat.ChatMessageFormat format);
    
        /// <summary>
        /// Marks message as saved
        /// </summary>
        bool SaveMessage(int userId, int messageId);
    
        /// <summary>
        /// Marks message as not saved
        /// </summary>
        bool UnSaveMessage(int userId, int messageId);
    
        /// <summary>
        /// Gets list of new messages from all user conversations.
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatMessageModel> GetNewMessages(int userId, Nullable<int> lastMessageId);
    
        /// <summary>
        /// Gets list of conversation messages.
        /// </summary>
        /// <param name="fromId">If null returns last messages</param>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatMessageModel> GetMessages(int conversationId, Nullable<int> fromId, int toId, Nullable<int> count);
    
        /// <summary>
        /// Gets list of saved messages
        /// </summary>
        System.Collections.Generic.IList<VPhone.Logic.Chat.Sources.ChatMessageModel> GetSavedMessages(int userId);
    
        /// <summary>
        /// Leaves conversation
        /// </summary>
        bool LeaveConversation(int conversationId, int userId);
    
        /// <summary>
        /// Restores conversation
        /// </summary>
        bool RestoreConversation(int conversationId, int userId);

        /// <summary>
        /// Gets id and name list for specified sender data type 
        /// </summary>
        System.Collections.Generic.IDictionary<int, string> GetSenderDisplayName(VPhone.Logic.Chat.ChatExternalSenderDataType dataType, int[] ids);
    }
}
namespace VPhone.Logic.Voip {
    public interface IVoipCall : System.IDisposable {
        Ozeki.VoIP.CallState State { get; }
        System.DateTime LastStateChanged { get; }
        bool IsIncoming { get; }
        bool IsHeld { get; }
        bool IsTransferable { get; }
        System.Collections.Generic.IEnumerable<VPhone.Models.IdentityModel> OtherSideParticipants { get; }
        bool IsRecorded { get; }
        bool IsMuted { get; }
        bool ContainsNumber(string number);

        #region Events

        event System.EventHandler Ended;

        #endregion

        #region Call Management

        void Start();

        void HangUp();

        #endregion

        #region Call Details

        void Hold();

        void Unhold();

        void StartDtmf(int signal);

        void StopDtmf(int signal);

        #endregion

        #region Recording

        void StartRecord();
        void StopRecord();
        void PauseRecord();
    
        #endregion

        #region Call Media

        void MuteMicrophone();
        void UnmuteMicrophone();
        void AttachMedia();
        void DetachMedia();

        #endregion
    }
}
namespace VPhone.Models
{
    /// <summary>
    /// Numbers are set explicitly and out of declaration order, so moving a member changes nothing.
    /// default(ClientStatus) is 0, which matches no member.
    /// </summary>
    [FenraNix.UI.Annotations.UIDisplayAttribute(typeof(VPhone.ResourcesClasses.ClientNames))]
    public enum ClientStatus
    {
        Inactive = 2,
        Active = 1,
        Potencial = 3,
        Removed = 4,
    }
}
namespace VPhone.Models
{
    /// <summary>
    /// Values are implicit (Company 0, Person 1, Farmer 2). Inserting a member shifts every later
    /// one.
    /// </summary>
    public enum ClientType
    {
        Company,

        Person,

        Farmer,
    }
}
namespace VPhone.Models
{
    /// <summary>
    /// Shares its name with VPhone.Logic.Chat.Identities.IdentityType, which has different members.
    /// Files importing both namespaces must qualify it.
    /// </summary>
    public enum IdentityType
    {
        Employee,
        Client,
        ClientPerson,
    }
}
namespace VPhone.ViewModels
{
    public enum ContactType
    {
        WebAddress,
        Email,
        PhoneNumber,
    }
}
namespace VPhone.Views {
    /// <summary>
    /// CallerView is 0, so default(ViewPageType) is CallerView.
    /// </summary>
    public enum ViewPageType {
        CallerView,
        Chat,
        EmployeeList,
        ClientList,
        ClientPersonList,
        History,
        Log,
        ObjectView,
    }
}
