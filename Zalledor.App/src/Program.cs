using System;

namespace Zalledor.App
{
    /// <summary>
    /// The launcher: starts the app with the command line it was given.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args) => AllarenApp.Run(args);
    }
}
