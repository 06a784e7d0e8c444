using System.Windows;
using System.Windows.Threading;

namespace VPhone
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Creating the window before base.OnStartup means Startup event handlers already see
            // MainWindow set.
            MainWindow = new MainWindow();
            base.OnStartup(e);

            // OnStartup runs on the UI thread, so this captures that thread's dispatcher.
            Program.CurrentDispatcher = Dispatcher.CurrentDispatcher;

            // In tray mode the window exists but stays hidden.
            if (ApplicationInfo.NotUseTrayMode && MainWindow != null)
            {
                MainWindow.Show();
            }
        }
    }
}
