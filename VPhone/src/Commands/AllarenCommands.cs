/*
 * Exposes one shared caller-card command, created on first access and reused for every later read.
 */
using System.Windows.Input;

namespace VPhone.Commands
{
    public static class AllarenCommands
    {
        private static ICommand s_openCallerCardCommand;

        public static ICommand OpenCallerCardCommand => s_openCallerCardCommand ?? (s_openCallerCardCommand = new OpenCallerCardCommand());
    }
}
