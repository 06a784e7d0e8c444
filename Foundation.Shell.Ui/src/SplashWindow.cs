using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui;

/// <summary>Borderless start-up card with the app name and a status line.</summary>
public sealed class SplashWindow : Window
{
    private readonly TextBlock _status;

    public SplashWindow()
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        Topmost = true;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        SizeToContent = SizeToContent.WidthAndHeight;
        Background = new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20));

        _status = new TextBlock
        {
            Foreground = Brushes.Gainsboro,
            Margin = new Thickness(0, 12, 0, 0),
            Text = LocalizationManager.Instance["Splash_Starting"],
        };
        Content = new StackPanel
        {
            Margin = new Thickness(32, 24, 32, 24),
            MinWidth = 320,
            Children =
            {
                new TextBlock
                {
                    Text = LocalizationManager.Instance["App_Name"],
                    FontSize = 22,
                    Foreground = Brushes.White,
                },
                _status,
                new ProgressBar { IsIndeterminate = true, Height = 4, Margin = new Thickness(0, 12, 0, 0) },
            },
        };
    }

    /// <summary>Updates the status line; callable from any thread.</summary>
    public void SetStatus(string text)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.BeginInvoke(new Action(() => SetStatus(text)));
            return;
        }
        _status.Text = text ?? string.Empty;
    }
}
