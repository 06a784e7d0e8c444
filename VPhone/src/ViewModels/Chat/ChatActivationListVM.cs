/*
 * Window for switching object-linked conversations between active and inactive, then applying only
 * the rows the user actually changed. Refresh loads the current user's conversation list, keeps
 * only entries with both ObjectDataType and ObjectId set, and optionally narrows them to inactive
 * ones. Setting OnlyInActive on the nested filter calls back into Refresh, which replaces Items
 * and discards any unsaved ticks. Each row remembers the state it was loaded with. Ok splits the
 * changed rows into activate and deactivate id arrays and sends them in a background action.
 * Changed rows are painted blue until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;
using VPhone.Framework.Extensions;
using VPhone.Logic.Chat;

namespace VPhone.ViewModels.Chat
{
    [UIWindowLayout(MinWidth = 800, Width = 800, MinHeight = 650, Height = 650)]
    [UIController(typeof(AppController))]
    class ChatActivationListVM
    {
        [UIList(ShowMenu = false, ShowFind = true, FocusedItemProperty = nameof(FocusedItem), FiltersViewProperty = nameof(ItemsFilter))]
        [UILayout(17)]
        public IList<ChatConversationListItemVM> Items { get; private set; }
        public ChatConversationListItemVM FocusedItem { get; set; }

        public ChatConversationFilterVM ItemsFilter { get; }

        public ChatActivationListVM()
        {
            // The filter must exist before Refresh runs, because Refresh reads
            // ItemsFilter.OnlyInActive; swapping these two lines would throw a
            // NullReferenceException in the constructor.
            ItemsFilter = new ChatConversationFilterVM(this);
            Refresh();
        }

        public void Refresh()
        {
            // A conversation counts as active when bit 1 of its Flag is clear; a set bit loads the
            // row unticked.
            var items = ChatManager.GetConversationList(Program.Chat.Room.UserIdentity.Id, null, false, true)
                .Where(x => x.ObjectDataType != null && x.ObjectId != null)
                .Select(x => new ChatConversationListItemVM(x.Id, x.Title, !x.Flag.FlagGetBit(1))).ToList();

            // The filter tests the state as loaded, because fresh rows have not been toggled yet.
            if (ItemsFilter.OnlyInActive)
                items = items.Where(x => !x.IsActive).ToList();

            Items = items;
        }


        [DisplayName("Ok")]
        public IUICommandResult Ok()
        {
            // Only rows whose tick differs from the loaded state are sent. A row loaded active and
            // then unticked goes to toDeactivate, and one loaded inactive and then ticked goes to
            // toActivate.
            var notRelevantItems = Items.Where(x => x.NeedSave).ToList();
            var toActivate = notRelevantItems.Where(x => x.IsActive).Select(x => x.Id).ToArray();
            var toDeactivate = notRelevantItems.Where(x => !x.IsActive).Select(x => x.Id).ToArray();

            // Returning null when nothing changed means no background action is started.
            if (toActivate.Length == 0 && toDeactivate.Length == 0)
                return null;

            return UICommand.BackgroundAction(() =>
            {
                if (toActivate.Length != 0)
                    ChatManager.ActivateChannels(toActivate);
                if (toDeactivate.Length != 0)
                    ChatManager.DeactivateChannels(toDeactivate);
            });
        }

        public override String ToString()
        {
            return "Aktywacja konwersacji";
        }

        public class ChatConversationFilterVM
        {
            readonly ChatActivationListVM _owner;
            Boolean _onlyInActive = false;

            [DisplayName("Tylko nieaktywne")]
            [UILayout(71)]
            public Boolean OnlyInActive
            {
                get => _onlyInActive;
                // Assigning the same value is ignored, so Refresh, and the loss of unsaved ticks,
                // happens only on a real change.
                set
                {
                    if (_onlyInActive == value)
                        return;

                    _onlyInActive = value;
                    _owner.Refresh();
                }
            }

            public ChatConversationFilterVM(ChatActivationListVM owner)
            {
                _owner = owner;

            }
        }

        public class ChatConversationListItemVM : IGridRowObjectStyleProvider
        {
            readonly Boolean _isActiveOriginal;

            public Int32 Id { get; }

            [DisplayName("Czy aktywny")]
            [UIListColumn(97)]
            public Boolean IsActive { get; set; }

            [DisplayName("Nazwa")]
            [UIListColumn(101, AutoSize = true)]
            public String Name { get; }
            /// <summary>
            /// True while the tick differs from the value given to the constructor; toggling twice
            /// clears it again.
            /// </summary>
            public Boolean NeedSave => _isActiveOriginal != IsActive;

            public ChatConversationListItemVM(Int32 id, String name, Boolean isActive)
            {
                Id = id;
                Name = name;
                _isActiveOriginal = IsActive = isActive;
            }

            public IGridRowStyle GetRowStyle()
            {
                var result = new GridRowStyle();

                if (NeedSave)
                    result.ForeColor = UIColors.Blue;

                return result;
            }
        }
    }
}
