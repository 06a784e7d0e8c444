/*
 * Gives the rest of the program one handle on a user's chat. Navigation requests go to the main
 * window's chat page. Loading, status changes and message checks pass straight to the ChatRoom
 * built for the given user id.
 */
using System.Threading.Tasks;
using VPhone.Logic.Chat;
using VPhone.Views;

namespace VPhone.Data.Allaren
{
    /// <summary>
    /// The chat of the logged-in user, driven by the chat notifications and the main window.
    /// </summary>
    public class AllarenChat : IAllarenChat
    {
        public ChatRoom Room { get; }

        public AllarenChat(int userId)
        {
            Room = new ChatRoom(userId);
        }

        public void OpenChat()
        {
            // Does nothing while there is no main window. A null page parameter here opens the
            // chat page without a chosen user; StartConversation passes the user id instead.
            Program.MainWindow?.GoToPage(ViewPageType.Chat, null);
        }

        public void StartConversation(int userId)
        {
            Program.MainWindow?.GoToPage(ViewPageType.Chat, userId);
        }

        public void LoadConversation(bool onThread, int? conversationId)
        {
            // With onThread the load runs on the thread pool and this call returns at once.
            // Otherwise the caller waits until the conversations are loaded.
            if (onThread)
                Task.Run(() => Room.LoadConversations(conversationId));
            else
                Room.LoadConversations(conversationId);
        }

        public void SetConversationStatusChanged(int conversationId)
        {
            Room.SetConversationStatusChanged(conversationId);
        }

        public void CheckForNewMessages(int? messageId = null)
        {
            Room.CheckForNewMessages(messageId);
        }

        public void CheckForSavedMessages()
        {
            Room.CheckForSavedMessages();
        }
    }
}
