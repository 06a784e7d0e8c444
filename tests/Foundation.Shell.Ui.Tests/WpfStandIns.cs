// Stand-ins for the WPF names (and two WPF-bound classes) the linked files of 016 touch: used members only.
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
}
