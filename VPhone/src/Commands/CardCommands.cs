/*
 * Lazily creates and caches a caller-card command; this instance is distinct from the one
 * AllarenCommands caches.
 */
using System.Windows.Input;

namespace VPhone.Commands
{
    public static class CardCommands
    {
        private static ICommand s_openCallerCardCommand;

        public static ICommand OpenCallerCardCommand => s_openCallerCardCommand ?? (s_openCallerCardCommand = new OpenCallerCardCommand());
    }
}
