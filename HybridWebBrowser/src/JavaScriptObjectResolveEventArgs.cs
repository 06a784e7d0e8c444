/*
 * Event data naming a JavaScript object that resolve handlers supply through ResolvedObject.
 */
using System;

namespace HybridWebBrowser {
	public class JavaScriptObjectResolveEventArgs : EventArgs {
		public string ObjectName { get; }
		/// <summary>
		/// A non-null value stops later handlers from being called.
		/// </summary>
		public object ResolvedObject { get; set; }

		public JavaScriptObjectResolveEventArgs(string objectName) {
			ObjectName = objectName;
		}
	}
}
