using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace HybridWebBrowser {
	/// <summary>
	/// Calls made before the page is ready are queued and run in order once OnDocumentLoaded fires;
	/// queue access is guarded by locking the queue itself.
	/// </summary>
	public abstract class HybridWebBrowserController {
		private readonly Queue<Action> m_delayActions = new Queue<Action>();

		private object _control;

		private bool m_canExecuteJavaScript;

		public bool DelayJavaScriptExecution { get; set; } = true;

		/// <summary>
		/// Gets the underlying browser control.
		/// </summary>
		public object Control {
			get {
				// The control is created lazily on first access, so HasControl stays false until
				// something reads Control.
				if (this._control == null) this._control = this.CreateControlCore();
				return this._control;
			}
		}

		/// <summary>
		/// Gets a flag indicating whether the controller instance has creates the underlying browser control.
		/// </summary>
		public bool HasControl => this._control != null;

		/// <summary>
		/// Gets a flag indicating whether JavaScript code can be executed
		/// </summary>
		public bool CanExecuteJavaScript => this.HasControl && this.m_canExecuteJavaScript;

		/// <summary>
		/// Event raised when C# application needs to define a JavaScript object
		/// that is not defined. Useful to implement Just-In-Time object creation.
		/// </summary>
		public event EventHandler<JavaScriptObjectResolveEventArgs> JavaScriptObjectResolve;

		/// <summary>
		/// Create the control instance (abstract method)
		/// </summary>
		protected abstract object CreateControlCore();

		/// <summary>
		/// Loads an HTML string directly into the browser.
		/// </summary>
		/// <param name="html">A string value that contains HTML.</param>
		public void LoadHtml(string html) {
			if (string.IsNullOrEmpty(html)) throw new ArgumentException("Value cannot be null or empty.", nameof(html));
			// Cleared before loading so calls made during navigation are queued or rejected
			// instead of reaching the old page.
			this.m_canExecuteJavaScript = false;
			LoadHtmlCore(html);
		}

		/// <summary>
		/// Loads an HTML string directly into the browser. (Core implementation)
		/// </summary>
		/// <param name="html">A string value that contains HTML.</param>
		protected abstract void LoadHtmlCore(string html);

		/// <summary>
		/// Loads a document at the specified URL.
		/// </summary>
		/// <param name="url">The URI to the location of the document to display.</param>
		public void LoadUrl(string url) {
			if (string.IsNullOrEmpty(url)) throw new ArgumentException("Value cannot be null or empty.", nameof(url));
			this.m_canExecuteJavaScript = false;
			LoadUrlCore(url);
		}

		/// <summary>
		/// When overridden loads a document at the specified URL. (Core implementation)
		/// </summary>
		/// <param name="url">The URI to the location of the document to display.</param>
		protected abstract void LoadUrlCore(string url);

		/// <summary>
		/// Register a JavaScript object so that it can be called from the browser.
		/// </summary>
		/// <param name="objectName">Name of the object.</param>
		/// <param name="jsObject">The object instance.</param>
		/// <exception cref="Exception">If browser control has not been assigned.</exception>
		public void RegisterJavaScriptObject(string objectName, object jsObject) {
			if (string.IsNullOrEmpty(objectName)) throw new ArgumentException("Value cannot be null or empty.", nameof(objectName));
			if (jsObject == null) throw new ArgumentNullException(nameof(jsObject));
			ExecuteOrDelay(() => RegisterJavaScriptObjectCore(objectName, jsObject));
		}

		/// <summary>
		/// Register JavaScript object implementation (core only)
		/// </summary>
		protected abstract void RegisterJavaScriptObjectCore(string objectName, object jsObject);

		/// <summary>
		/// Execute a JavaScript method asynchronously.
		/// </summary>
		/// <param name="functionName">Name of the method.</param>
		/// <param name="args">Method call arguments.</param>
		public void ExecuteScriptFunctionAsync(string functionName, params object[] args) {
			string javaScript = MethodCallToJs(functionName, args);
			ExecuteScriptAsync(javaScript);
		}

		/// <summary>
		/// Executes JavaScript code asynchronously.
		/// </summary>
		/// <param name="javaScript">The JavaScript code to run.</param>
		/// <exception cref="Exception">If browser control has not been assigned.</exception>
		public void ExecuteScriptAsync(string javaScript) {
			if (string.IsNullOrEmpty(javaScript)) throw new ArgumentException("Value cannot be null or empty.", nameof(javaScript));
			ExecuteOrDelay(() => ExecuteScriptCoreAsync(javaScript));
		}

		/// <summary>
		/// Executes JavaScript code. (Asynchronous core implementation)
		/// </summary>
		/// <param name="script">The JavaScript code to run.</param>
		protected abstract void ExecuteScriptCoreAsync(string script);

		/// <summary>
		/// Evaluate a JavaScript method asynchronously.
		/// </summary>
		/// <param name="functionName">Name of the method.</param>
		/// <param name="args">Method call arguments.</param>
		public Task<JavaScriptResponse> EvaluateScriptFunctionAsync(string functionName, params object[] args) {
			return EvaluateScriptFunctionAsync(TimeSpan.Zero, functionName, args);
		}

		/// <summary>
		/// Evaluate a JavaScript method asynchronously.
		/// </summary>
		/// <param name="timeout">Maximum time to execute code before timing out.</param>
		/// <param name="methodName">Name of the method.</param>
		/// <param name="args">Method call arguments.</param>
		public Task<JavaScriptResponse> EvaluateScriptFunctionAsync(TimeSpan timeout, string methodName, params object[] args) {
			var javaScript = MethodCallToJs(methodName, args);
			return EvaluateScriptAsync(timeout, javaScript);
		}

		/// <summary>
		/// Evaluate a JavaScript code.
		/// </summary>
		/// <param name="javaScript">JavaScript to run.</param>
		public Task<JavaScriptResponse> EvaluateScriptAsync(string javaScript) {
			return EvaluateScriptAsync(TimeSpan.Zero, javaScript);
		}

		/// <summary>
		/// Evaluate a JavaScript code.
		/// </summary>
		/// <param name="timeout">Maximum time to execute code before timing out.</param>
		/// <param name="script">JavaScript to run.</param>
		public Task<JavaScriptResponse> EvaluateScriptAsync(TimeSpan timeout, string script) {
			if (string.IsNullOrEmpty(script)) throw new ArgumentException("Value cannot be null or empty.", nameof(script));
			// The limit is UInt32.MaxValue milliseconds, about 49.7 days; TimeSpan.Zero from the
			// shorter overloads passes this check.
			if (timeout.TotalMilliseconds > UInt32.MaxValue) throw new ArgumentOutOfRangeException(nameof(timeout), "Timeout greater than Maximum allowable value of " + UInt32.MaxValue);
			return ExecuteOrDelay(() => EvaluateScriptCoreAsync(timeout, script));
		}

		/// <summary>
		/// Executes JavaScript code. (Async core implementation)
		/// </summary>
		/// <param name="timeout">Maximum time to execute code before timing out</param>
		/// <param name="script">The JavaScript code to run.</param>
		protected abstract Task<JavaScriptResponse> EvaluateScriptCoreAsync(TimeSpan timeout, string script);

		/// <summary>
		/// Invoked when the asset loaded by the browser control via <see cref="LoadUrl"/> or <see cref="LoadHtml"/>
		/// is fully loaded and the page is ready to execute JavaScript.
		/// </summary>
		protected virtual void OnDocumentLoaded(string url) {
			// Set before draining so any call an action makes goes straight through rather than
			// being requeued behind the lock.
			// Actions run while the lock is held, so a call from another thread waits until the
			// whole queue is drained.
			lock (this.m_delayActions) {
				this.m_canExecuteJavaScript = true;
				while (this.m_delayActions.Count > 0) { 
					var action = this.m_delayActions.Dequeue();
					action();
				}
			}
		}

		/// <summary>
		/// Invoked when the C# server needs to provide an instance of a JavaScript object.
		/// Useful for JIT (just in time) creation of instances to share with the browser.
		/// </summary>
		protected virtual void OnJavaScriptObjectResolve(JavaScriptObjectResolveEventArgs e) {
			var @event = this.JavaScriptObjectResolve;
			if (@event == null) return;
			foreach (EventHandler<JavaScriptObjectResolveEventArgs> handler in @event.GetInvocationList()) {
				handler(this, e);
				// Handlers are tried in subscription order and the first one that sets
				// ResolvedObject ends the loop; later handlers are not called.
				if (e.ResolvedObject != null) break;
			}
		}

		/// <summary>
		/// Runs now when the page is ready, otherwise queues when delaying is enabled, otherwise
		/// throws.
		/// </summary>
		private void ExecuteOrDelay(Action action) {
			lock (m_delayActions) {
				if (this.CanExecuteJavaScript) {
					action();
				} else if (this.DelayJavaScriptExecution) {
					m_delayActions.Enqueue(action);
				} else {
					// Reached when DelayJavaScriptExecution is false and the page is not loaded.
					throw new Exception("Control is not ready to execute JavaScript.");
				}
			}
		}

		private Task<T> ExecuteOrDelay<T>(Func<Task<T>> action) {
			lock (m_delayActions) {
			if (this.CanExecuteJavaScript) {
				return action();
			} else if (this.DelayJavaScriptExecution) {
				// The caller gets this task at once; it completes only after the queued evaluation
				// runs and finishes.
				var tsc = new TaskCompletionSource<T>();
				lock (m_delayActions) {
					// An async lambda passed as Action is async void, so the try/catch is what
					// routes failures into the returned task.
					m_delayActions.Enqueue(async () => {
						try {
							var result = await action();
							tsc.SetResult(result);
						} catch (Exception ex) {
							tsc.SetException(ex);
						}
					});
				}
				return tsc.Task;
			} else {
				throw new Exception("Control is not ready to execute JavaScript.");
			}
			}
		}

		/// <summary>
		/// Converts an HTML string into a data URL, either Base64 encoded or URL escaped.
		/// </summary>
		protected static string HtmlToUrl(string html, bool asBase64) {
			if (asBase64) {
				// UTF-8 bytes then Base64, e.g. "<b>" becomes "data:text/html;base64,PGI+".
				var base64 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html));
				return "data:text/html;base64," + base64;
			} else {
				// Percent-escapes every reserved character, so "<b>" becomes
				// "data:text/html,%3Cb%3E".
				var escaped = Uri.EscapeDataString(html);
				return "data:text/html," + escaped;
			}
		}

		/// <summary>
		/// Builds "name(arg1, arg2);" text; methodName is appended unescaped. Example: ("f", 1,
		/// "a", true, null) gives f(1, "a", true, null);
		/// </summary>
		protected static string MethodCallToJs(string methodName, params object[] args) {
			var builder = new System.Text.StringBuilder();
			builder.Append(methodName);
			builder.Append("(");
			for (int i = 0; i < args.Length; i++) {
				var arg = args[i];
				if (i > 0) builder.Append(", ");
				if (arg == null) {
					builder.Append("null");
				} else {
					var ac = Type.GetTypeCode(arg.GetType());
					switch (ac) {
						case TypeCode.SByte:
						case TypeCode.Byte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
						case TypeCode.UInt32:
						case TypeCode.Int64:
						case TypeCode.UInt64:
						case TypeCode.Single:
						case TypeCode.Double:
						case TypeCode.Decimal:
							// Invariant culture keeps a dot as decimal separator, so 1.5 never
							// becomes 1,5.
							builder.Append(Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
							break;
						case TypeCode.Boolean:
							// Boolean.ToString gives "True"/"False", which JavaScript does not
							// recognise; lowercasing yields true/false.
							builder.Append(arg.ToString().ToLowerInvariant());
							break;
						default: {

								var str = Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
								// Everything else, including chars, dates and enums, becomes a
								// double-quoted, escaped JavaScript string literal.
								builder.Append(System.Web.HttpUtility.JavaScriptStringEncode(str, true));
								break;
							}
					}
				}
			}
			builder.Append(");");
			return builder.ToString();
		}
	}
}
