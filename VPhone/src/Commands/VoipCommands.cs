/*
 * Static holder of the VoIP commands used by bindings. Each property creates its command on first
 * read and returns that same instance afterwards, so every binding to a property shares one
 * object.
 */
using System.Windows.Input;

namespace VPhone.Commands
{
    public static class VoipCommands
    {
        private static ICommand s_makeCallCommand;
        private static ICommand s_transferCallCommand;
        private static ICommand s_makeSecretaryCallCommand;
        private static ICommand s_createConferenceCallCommand;
        /// <summary>
        /// Backs AddParticipantToConferenceCallCommand, despite the different word order in its
        /// name.
        /// </summary>
        private static ICommand s_addParticipantConferenceToCallCommand;

        public static ICommand MakeCallCommand => s_makeCallCommand ?? (s_makeCallCommand = new MakeCallCommand());
        public static ICommand TransferCallCommand => s_transferCallCommand ?? (s_transferCallCommand = new TransferCallCommand());
        public static ICommand MakeSecretaryCallCommand => s_makeSecretaryCallCommand ?? (s_makeSecretaryCallCommand = new MakeSecretaryCallCommand());
        public static ICommand CreateConferenceCallCommand => s_createConferenceCallCommand ?? (s_createConferenceCallCommand = new CreateConferenceCallCommand());
        public static ICommand AddParticipantToConferenceCallCommand => s_addParticipantConferenceToCallCommand ?? (s_addParticipantConferenceToCallCommand = new AddParticipantToConferenceCallCommand());
    }
}
