/*
 * Dialog for creating or editing a conversation: a checkable list of identities, a title, and an
 * Ok command that saves in the background. One constructor starts from an existing conversation,
 * listing the chat's active identities and ticking its current members. The other takes explicit
 * identity and preselection lists plus an optional id and title. Save branches twice: on
 * ConversationId, to edit or create, and on _isChannel, to a titled channel or a direct
 * conversation. Before saving, Ok checks that the current user is among the selected identities
 * and offers to tick them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using VPhone.Framework.Collections;
using VPhone.Framework.ComponentModel;
using VPhone.Framework.Data;
using VPhone.Logic.Chat;
using VPhone.Logic.Chat.Identities;
using VPhone.Logic.Chat.Sources;

namespace VPhone.ViewModels.Chat
{
    [UIController(typeof(AppController))]
    [UIWindowLayout(MinWidth = 450, Width = 800, MinHeight = 400, Height = 400)]
    public class ChatConversationVM : FenraNix.UI.Components.TreeRelationModelBase
    {
        /// <summary>
        /// Decides whether a title is required by Validate and which ChatManager calls Save uses.
        /// </summary>
        readonly Boolean _isChannel;
        protected override Int32 Version => 0;

        public Int32? ConversationId { get; private set; }
        /// <summary>
        /// Nazwa konwersacji
        /// </summary>
        [DisplayName("Tytuł")]
        [UILayout(27)]
        public String Title { get; set; }
        public Boolean TitleCanRead => _isChannel;
        /// <summary>
        /// Wszyscy urzytnicy 
        /// </summary>
        [UIList(SelectMode = UIListSelectMode.Checked, ShowMenu = false, ShowFind = true)]
        [UILayout(31)]
        public IList<ChatIdentitySelectListItemVM> Items { get; }

        public IEnumerable<ChatIdentitySelectListItemVM> SelectedItems => Items?.Where(x => x.Checked);

        [Browsable(false)]
        public IList<String> SelectedIds => SelectedItems.Select(x => x.Id).ToList();

        public ChatConversationVM(ChatConversation conversation)
        {
            ConversationId = conversation.Id;
            Title = conversation.Title;
            // Object-connected conversations are handled as channels, which makes the title
            // required and routes edits through EditChannel with participants.
            _isChannel = conversation.IsChannel || conversation.IsObjectConnected;

            // Only active identities are offered, so a member who is not among them is not listed
            // and cannot be kept ticked.
            var ids = conversation.MemberIdentities.Select(x => x.FullId).ToHashSet();
            Items = new BindingChildCollection<ChatIdentitySelectListItemVM>(this);
            Items.AddRange(conversation.Chat.ActiveIdentities.Select(x => new ChatIdentitySelectListItemVM(x) { Checked = ids.Contains(x.FullId) }));
        }
        public ChatConversationVM(IList<IChatIdentity> identities, IList<String> selectedIdentities, Boolean isChannel, Int32? conversationId = null, String title = null)
        {
            var ids = selectedIdentities.ToHashSet();
            Items = new BindingChildCollection<ChatIdentitySelectListItemVM>(this);
            Items.AddRange(identities.Select(x => new ChatIdentitySelectListItemVM(x) { Checked = ids.Contains(x.FullId) }));

            _isChannel = isChannel;
            ConversationId = conversationId;
            Title = title;
        }

        public IUICommandResult Ok()
        {
            var userIdentity = Program.Chat.Room.UserIdentity;
            var userId = userIdentity.Id;

            // If no selected identity contains the user's Id, a question is shown; its action
            // ticks the user's row when one is present, and Save is chained after the question.
            if (!SelectedItems.Any(x => x.Identity.Contains(userId)))
                return UICommand.Question($"Użytkownik {userIdentity.DisplayName} nie jest dodany do konwersacji. Czy dodać?", UICommand.Action(() =>
                    {
                        var item = Items.FirstOrDefault(x => x.Identity == userIdentity);
                        if (item != null)
                            item.Checked = true;
                    }))
                    .Then(() => UICommand.BackgroundAction(Save));

            return UICommand.BackgroundAction(Save);
        }

        public override void Validate(DataStateBuilder stateBuilder)
        {
            // The participant check comes first, so a channel with no participants and no title
            // shows only the participant warning. The title warning appears once at least one
            // participant is ticked.
            if ((SelectedIds?.Count ?? 0) == 0)
                stateBuilder.Add(nameof(Items), DataStateType.Warning, "Nie wybrano uczestników.");
            else if (_isChannel && String.IsNullOrEmpty(Title))
                stateBuilder.Add(nameof(Title), DataStateType.Warning, "Należy nadać tytuł.");

            base.Validate(stateBuilder);
        }

        void Save()
        {
            // An existing id means editing. Because the catch also wraps the UserException thrown
            // inside the try, a false result surfaces with the "Nie udało się edytować kanału:"
            // prefix.
            if (ConversationId != null)
            {
                try
                {
                    if (_isChannel)
                    {
                        if (!ChatManager.EditChannel(ConversationId.Value, Title, SelectedIds))
                            throw new UserException("Kanał o wskazanym tytule istnieje.");
                    }
                    else
                    {
                        // A direct conversation edit sends only the title, so participant ticks
                        // are ignored on this path.
                        if (!ChatManager.EditDirectChannel(ConversationId.Value, Title))
                            throw new UserException("Nie zmieniono tytułu.");
                    }

                }
                catch (Exception ex)
                {
                    throw new UserException($"Nie udało się edytować kanału: {ex.Message}");
                }
            }
            else
            {
                try
                {
                    if (_isChannel)
                    {
                        // Storing the new id makes later calls to Save edit this channel, and
                        // ToString then reads as an edit.
                        ConversationId = ChatManager.CreateChannel(Title, null, null, SelectedIds);
                    }
                    else
                    {
                        // A direct conversation always includes the current user's FullId in the
                        // list sent, even if the user's row was unticked.
                        var userIdentity = Program.Chat.Room.UserIdentity.FullId;
                        var identities = SelectedIds;
                        if (!identities.Contains(userIdentity))
                            identities.Add(userIdentity);

                        ConversationId = ChatManager.GetOrCreateDirectChannel(Title, identities);
                    }
                }
                catch (Exception ex)
                {
                    throw new UserException($"Nie udało się stworzyć kanału. {ex.Message}");
                }
            }
        }

        public override String ToString()
        {
            // With ConversationId null and _isChannel true this yields "Dodawanie kanału"; with an
            // id and a direct conversation it yields "Edycja konwersacji".
            return (ConversationId != null ? "Edycja" : "Dodawanie") + (_isChannel ? " kanału" : " konwersacji");
        }


        /// <summary>
        /// One checkable row. Department is filled only for ChatUserIdentity and stays null for
        /// other identity kinds.
        /// </summary>
        public class ChatIdentitySelectListItemVM : FenraNix.UI.Components.TreeRelationModelBase
        {
            public IChatIdentity Identity { get; }
            public String Id => Identity.FullId;

            [DisplayName("")]
            [UIListColumn(152, Order = 0, Size = 30)]
            public Boolean Checked { get; set; }
            [DisplayName("Nazwa")]
            [UIListColumn(156, Order = 1, AutoSize = true)]
            public String Name => Identity.Name;
            [DisplayName("Dział")]
            [UIListColumn(160, Order = 2, AutoSize = true)]
            public String Department { get; }
            public ChatIdentitySelectListItemVM(IChatIdentity identity)
            {
                Identity = identity;
                if (identity is ChatUserIdentity userIdentity)
                {
                    Department = userIdentity.Department;
                }
            }
        }
    }
}
