/*
 * Adds global keyboard shortcuts while the window service runs: Ctrl+tilde opens the search
 * screen, and Ctrl+Print Screen opens the diagnostic report dialog.
 */
using Zalledor.App.Searching;
using Zalledor.Services.DiagnosticReport;
using Zalledor.UI;
using Zalledor.UI.Win32;
using System.Windows.Forms;
using ELMEVEX.UI.Desktop;

namespace Zalledor.App.Windows.Services
{
	class MainWindowSearchService : WindowService
	{
		#region Methods

		protected override void Start() => HookManager.KeyDown += HookManager_KeyDown;
		protected override void Stop() => HookManager.KeyDown -= HookManager_KeyDown;

		private void HookManager_KeyDown(object sender, KeyEventArgs e)
		{
			// Each check compares the whole key combination, so extra modifiers such as Shift do
			// not match. A match is handed to AllarenUIManager.Post and marked handled.
			if (e.KeyData == (Keys.Control | Keys.Oemtilde))
			{
				AllarenUIManager.Post(AllarenSearchScreen.Show);
				e.Handled = true;
			}
			if (e.KeyData == (Keys.Control | Keys.Snapshot))
			{
				AllarenUIManager.Post(SendDiagnosticReport.Show);
				e.Handled = true;
			}
		}

		#endregion
	}
}
