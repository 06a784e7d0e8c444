using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Services
{
    /// <summary>
    /// The returned Action is the work to run for a scanned code in the given main window.
    /// </summary>
    public interface IReaderCodeResolver
    {
        Action Resolve(IAppMainWindow window, string code);
    }

    /// <summary>
    /// Interpreters are ranked by Order. Resolve returns the Action to run for the code.
    /// </summary>
    public interface IReaderCodeInterpreter
    {
        float Order { get; }
        Action Resolve(string code);
    }
    /// <summary>
    /// An interpreter asked before the others, whichever interpreter was used last.
    /// </summary>
    public interface IReaderCodeInterpreterWithIgnoringLastUsed : IReaderCodeInterpreter
    {
    }
}
