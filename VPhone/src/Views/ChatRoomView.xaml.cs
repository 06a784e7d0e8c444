/*
 * Hosts the chat room: the view model is built from the program's chat room, and keys typed
 * outside the search panels go to the conversation view. Clicking a list item marks the shown
 * conversation as read, and clicking the title opens the linked object's dialog. Group expanded
 * states are kept by group name in _expandStates, so groups recreated by the list keep their
 * state. The context menu is suppressed when the selection cannot be left.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VPhone.Data.Allaren;
using VPhone.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace VPhone.Views
{
    public partial class ChatRoomView : UserControl
    {
        public ChatRoomViewModel Model => (ChatRoomViewModel)DataContext;

        /// <summary>
        /// Holds the last expanded state per group name, written on expand and collapse and read
        /// back when a group's grid loads. A null value leaves the expander's own state unchanged.
        /// </summary>
        private IDictionary<string, bool?> _expandStates = new Dictionary<string, bool?>();


        #region Constructor

        public ChatRoomView()
        {
            InitializeComponent();
            DataContext = new ChatRoomViewModel(Program.Chat.Room);

            Loaded += (s, e) => Focus();
        }

        #endregion

        #region Event handlers       
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed while focus is outside the phrase and user panels are routed to the
            // conversation view. Up, Down and both Ctrl keys are excluded so they still act on the
            // focused control.
            if (!SP_Phrase.IsKeyboardFocusWithin && !SP_User.IsKeyboardFocusWithin
                && e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
                CCV_SelectedConversation.Focus();
        }

        private void LV_Conversations_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ListView)?.SelectedItem == null)
                return;

            if (!(CCV_SelectedConversation?.DataContext is ChatConversationViewModel vm))
                return;
          
            // Acts only when the conversation view already shows the selected conversation, so a
            // click during a switch does not mark the wrong conversation as read.
            if (Model.SelectedConversation != vm)
                return;

            if (vm.MarkAsReadCommand.CanExecute(null))
                vm.MarkAsReadCommand.Execute(null);
        }

        private void TitleOnClick(object sender, MouseButtonEventArgs e)
        {
            if (!(CCV_SelectedConversation?.DataContext is ChatConversationViewModel vm))
                return;

            if (Model.SelectedConversation != vm)
                return;

            if (vm.Model.ChatObjectData != null)
                Integration.ShowAllarenDialog(vm.Model.ChatObjectData.DataType, vm.Model.ChatObjectData.Id);
        }

        private void Expander_OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (Grid)sender;

            if (!(grid.DataContext is CollectionViewGroup group))
                return;

            // Groups whose names were never expanded or collapsed keep the expander's default
            // state.
            var name = group.Name.ToString();
            if (!_expandStates.ContainsKey(name))
                return;

            var expander = (Expander)grid.FindName("E_GroupExpander");
            if (expander == null)
                return;

            expander.IsExpanded = _expandStates[name] ?? expander.IsExpanded;
        }

        private void Expander_OnExpanded(object sender, RoutedEventArgs? e)
        {
            var expander = (Expander)sender;
            var name = ((CollectionViewGroup)expander.DataContext).Name.ToString();
          
            // Collapsed runs the same recording, so each toggle stores the expander's current
            // IsExpanded under its group name.
            _expandStates[name] = expander.IsExpanded;
        }

        private void Expander_OnCollapsed(object sender, RoutedEventArgs? e)
        {
            var expander = (Expander)sender;
            var name = ((CollectionViewGroup)expander.DataContext).Name.ToString();

            _expandStates[name] = expander.IsExpanded;
        }

        private void LV_Conversations_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Setting Handled cancels the menu. This happens when nothing is selected, because the
            // null-conditional result is not true, and also when the leave command cannot execute.
            if (Model.SelectedConversation?.LeaveConversationCommand.CanExecute(null) != true)
                e.Handled = true;
        }

        #endregion
    }
}
