/*
 * Exposes one chat-starting command, created on the first read and then reused.
 */
using System.Windows.Input;

namespace VPhone.Commands
{
    public static class ChatCommands
    {
        private static ICommand s_startChatCommand;

        public static ICommand StartChatCommand => s_startChatCommand ?? (s_startChatCommand = new StartChatCommand());
    }
}
