/*
 * Lists every chat channel and opens the edit window for the focused one on Enter. The constructor
 * indexes the room's identities by FullId, then resolves each channel's member strings through
 * that index. Empty strings and ids absent from the room are dropped. Enter hands all room
 * identities, the focused channel's resolved members as the preselection, its id and its title to
 * ChatConversationVM.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using VPhone.Framework.Collections;
using VPhone.Logic.Chat;
using VPhone.Logic.Chat.Identities;

namespace VPhone.ViewModels.Chat
{
    [UIWindowLayout(MinWidth = 450, Width = 800, MinHeight = 400, Height = 400)]
    [UIController(typeof(AppController))]
    class ChatConversationListVM
    {
        [UIList(ShowMenu = false, ShowFind = true, FocusedItemProperty = nameof(FocusedItem), EnterCommand = nameof(Enter))]
        [UILayout(16)]
        public IList<ChatConversationListItemVM> Items { get; }
        public ChatConversationListItemVM FocusedItem { get; set; }

        public ChatConversationListVM()
        {
            // DistinctBy keeps one identity per FullId, so ToDictionary cannot fail on a duplicate
            // key.
            var identitiesSet = Program.Chat.Room.Identities.DistinctBy(x => x.FullId).ToDictionary(x => x.FullId);
            Items = ChatManager.GetAllChannels()
                .Select(x =>
                {
                    // Members not found among the room identities are left out, so they do not
                    // appear ticked in the edit window.
                    var identities = x.MembersArray.Where(y => !String.IsNullOrEmpty(y))
                        .Select(y => identitiesSet.TryGetValueDefault(y)).Where(y => y != null).ToArray();
                    return new ChatConversationListItemVM(x.Id, x.Title, identities);
                })
                .ToList();
        }


        [UICommand(UICommandSection.SelectedItem, UIKey.None)]
        public IUICommandResult Enter()
        {
            // With no focused row, the command is cancelled instead of opening a window.
            if (FocusedItem == null)
                return UICommand.OperationCancelled();

            // isChannel is always true here, so the opened window requires a title and saves
            // through EditChannel with the ticked participants.
            return UICommand.ShowWindow(new ChatConversationVM(Program.Chat.Room.Identities.ToList(), FocusedItem.Identities.Select(x => x.FullId).ToArray(), true, FocusedItem.Id, FocusedItem.Name));
        }

        public override String ToString()
        {
            return "Lista konwersacji";
        }

        public class ChatConversationListItemVM
        {
            public Int32 Id { get; }
            [DisplayName("Nazwa")]
            [UIListColumn(57)]
            public String Name { get; }

            public IChatIdentity[] Identities { get; }

            public ChatConversationListItemVM(Int32 id, String name, IChatIdentity[] identites)
            {
                Id = id;
                Name = name;
                Identities = identites;
            }
        }
    }
}
