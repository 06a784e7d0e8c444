// Stand-ins for the WPF names (and the WPF-bound classes of 016) the linked files of 016 touch: used members only.
namespace System.Windows
{
    public readonly record struct Rect(double X, double Y, double Width, double Height)
    {
        public static Rect Empty { get; } = new(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
        public bool IsEmpty => Width < 0;
    }

    public class Application
    {
        public static Application? Current { get; set; }
        public Threading.Dispatcher Dispatcher { get; } = new();
    }

    // What RecipeMenu (CommandRecipe.cs) shows and owns.
    public class Window { }
    public enum MessageBoxButton { OK }
    public enum MessageBoxImage { Information }

    public static class MessageBox
    {
        public static string? Shown; // the last text, for tests
        public static void Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon) => Shown = text;
    }
}

namespace System.Windows.Controls
{
    // The "Convert" menu RecipeMenu.Populate fills (016 has no caller of Populate).
    public class MenuItem
    {
        public object? Header { get; set; }
        public bool IsEnabled { get; set; } = true;
        public List<object> Items { get; } = new();
        public event EventHandler? Click;
    }
}

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        public bool CheckAccess() => true;
        public DispatcherOperation InvokeAsync(Action action) { action(); return new(); }
    }

    public sealed class DispatcherOperation
    {
        public Task Task => Task.CompletedTask;
        public Runtime.CompilerServices.TaskAwaiter GetAwaiter() => Task.GetAwaiter();
    }
}

namespace System.Windows.Media
{
    public readonly record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromRgb(byte r, byte g, byte b) => new(255, r, g, b);
    }
}

namespace Foundation.Shell.Ui
{
    // What HybridSearchService reads of the WPF App when nothing is injected.
    public static class App
    {
        public static IServiceProvider? Services => null;
        public static Search.SearchIndex? SharedSearchIndex => null;
        public static bool IsSemanticEnabled => false;
    }

    // The listing row (with WPF thumbnails in 016): what FinderSidebar.cs reads.
    public sealed class DirEntryRow
    {
        public string? Path, Name, KindBucket, Type;
        public int Depth;
        public bool IsDirectory;
        public long SizeBytes;
        public DateTime ModifiedUtc;
    }

    // The modal list RecipeMenu asks with: records what is offered and answers Answer (-1 = dismissed).
    public static class ListPickerWindow
    {
        public static IReadOnlyList<string>? Offered;
        public static int Answer = -1;
        public static int Pick(System.Windows.Window? owner, string title, IReadOnlyList<string> items) { Offered = items; return Answer; }
    }

    // The type bar (a XAML UserControl in 016): what a recipe prefills.
    public sealed class CommandBar
    {
        public string Text { get; private set; } = "";
        public void Prefill(string command) => Text = command;
    }
}
