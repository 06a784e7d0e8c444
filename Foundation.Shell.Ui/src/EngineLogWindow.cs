using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Foundation.Shell.Ui;

/// <summary>
/// Shows the tail of today's engine log (<c>shell-engine_yyyyMMdd.log</c> in the shared log
/// folder), refreshed every two seconds. One window per process.
/// </summary>
public sealed class EngineLogWindow : Window
{
    private const int TailBytes = 256 * 1024;

    private static EngineLogWindow? s_instance;

    private readonly TextBox _text;
    private readonly DispatcherTimer _timer;

    private EngineLogWindow()
    {
        Title = "Engine log";
        Width = 900;
        Height = 560;
        _text = new TextBox
        {
            IsReadOnly = true,
            FontFamily = new FontFamily("Consolas"),
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            TextWrapping = TextWrapping.NoWrap,
        };
        Content = _text;
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        _timer.Tick += (_, _) => Reload();
        Loaded += (_, _) => { Reload(); _timer.Start(); };
        Closed += (_, _) => { _timer.Stop(); s_instance = null; };
    }

    public static void ShowSingleton(Window? owner)
    {
        if (s_instance is null)
        {
            s_instance = new EngineLogWindow();
            if (owner is not null) s_instance.Owner = owner;
            s_instance.Show();
        }
        else
        {
            if (s_instance.WindowState == WindowState.Minimized) s_instance.WindowState = WindowState.Normal;
            s_instance.Activate();
        }
    }

    private void Reload()
    {
        var path = Path.Combine(AppPaths.LogDirectory, $"shell-engine_{DateTime.Now:yyyyMMdd}.log");
        string text;
        try
        {
            if (!File.Exists(path))
            {
                text = "No engine log for today yet:\n" + path;
            }
            else
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                if (stream.Length > TailBytes) stream.Seek(-TailBytes, SeekOrigin.End);
                using var reader = new StreamReader(stream);
                text = reader.ReadToEnd();
            }
        }
        catch (Exception ex)
        {
            text = "Could not read the engine log: " + ex.Message;
        }
        if (text == _text.Text) return;
        bool atEnd = _text.VerticalOffset + _text.ViewportHeight >= _text.ExtentHeight - 1;
        _text.Text = text;
        if (atEnd) _text.ScrollToEnd();
    }
}
