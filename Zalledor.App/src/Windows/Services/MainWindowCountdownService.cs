/*
 * Shows the countdown screen whenever the application countdown raises its request event, but only
 * while this window service is running.
 */
using System;
using System.Windows.Forms;
using Zalledor.App.Countdowns;
using Zalledor.App.Searching;
using Zalledor.App.Windows.Internal;
using Zalledor.UI;
using Zalledor.UI.Win32;
using ELMEVEX.UI.Desktop;

namespace Zalledor.App.Windows.Services
{
	class MainWindowCountdownService : WindowService
	{
		#region Methods

		/// <summary>
		/// The handler sits on a static event, so Stop must detach it or it stays subscribed.
		/// </summary>
		protected override void Start() => AllarenAppCountdown.ShowCountdownRequested += ShowCountDownScreen;
		protected override void Stop() => AllarenAppCountdown.ShowCountdownRequested -= ShowCountDownScreen;

		private void ShowCountDownScreen(object sender, EventArgs eventArgs) => CountdownScreen.TryShowDialog();

		#endregion
	}
}
