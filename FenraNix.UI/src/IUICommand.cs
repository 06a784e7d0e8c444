using System.Threading.Tasks;
using FenraNix.UI.Annotations;

namespace FenraNix.UI
{
    /// <summary>
    /// What a command returns for the view engine to carry out (a window, a message, an action, a
    /// menu...).
    /// </summary>
    public interface IUICommandResult
    {
    }

    public interface IUICommand
    {
        IUICommandStatus Status { get; }
        void Execute();
    }

    public interface IUIAsyncCommand : IUICommand
    {
        Task ExecuteAsync();
    }

    public interface IUIAsyncCommandWithResult : IUIAsyncCommand
    {
        Task<IUICommandResult> ExecuteAsync(object arguments);
    }

    public interface IUIMenuItem
    {
        object Icon { get; }
        string Caption { get; }
        UIColor Color { get; }
    }

    public interface IUIMenuItemWithOwner : IUIMenuItem
    {
        object Owner { get; set; }
    }

    public interface IUIMenuItemWithRefresh
    {
        void Refresh();
    }

    public interface IUICommandInternal
    {
        UICommandBehavior Behavior { get; }
        bool? IsForWindow { get; }
    }
}
