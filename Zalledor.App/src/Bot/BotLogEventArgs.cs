/*
 * Event data that carries one bot log message as a read-only string, set once by the constructor.
 */
using System;

namespace Zalledor.App.Bot
{
#pragma warning disable CA1812 // klasa nie jest tworzona
    public class BotLogEventArgs : EventArgs
    {
        public string Message { get; }

        public BotLogEventArgs(string message)
        {
            Message = message;
        }
    }
#pragma warning restore CA1812 // klasa nie jest tworzona
}
