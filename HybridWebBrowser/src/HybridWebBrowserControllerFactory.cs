using System;

namespace HybridWebBrowser {
	/// <summary>
	/// Holds one process-wide provider; CreateDefault returns a new controller from it on each
	/// call.
	/// </summary>
	public abstract class HybridWebBrowserControllerFactory {
		private static Func<HybridWebBrowserController> s_controllerProvider;

		/// <summary>
		/// Creates the default controller.
		/// </summary>
		/// <exception cref="System.Exception">No default provider registered.</exception>
		public static HybridWebBrowserController CreateDefault() {
			// Throws rather than returning null when SetDefaultProvider has not been called.
			if (s_controllerProvider == null) throw new Exception("No default provider registered.");
			return s_controllerProvider?.Invoke();
		}

		/// <summary>
		/// Sets the default provider.
		/// </summary>
		/// <param name="provider">The provider.</param>
		public static void SetDefaultProvider(Func<HybridWebBrowserController> provider) {
			HybridWebBrowserControllerFactory.s_controllerProvider = provider ?? throw new ArgumentNullException(nameof(provider));
		}
	}
}
