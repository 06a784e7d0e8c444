namespace HybridWebBrowser {
	/// <summary>
	/// Result of a script evaluation; an instance from the parameterless constructor has Success
	/// false and null Message and Result.
	/// </summary>
	public class JavaScriptResponse {
		/// <summary>
		/// Exception message
		/// </summary>
		public string Message { get; }

		/// <summary>
		/// true if evaluation was successful; false if script was invalid or execution timeout
		/// </summary>
		public bool Success { get; }

		/// <summary>
		/// Gets the result object of the JavaScript code.
		/// </summary>
		public object Result { get; }

		/// <summary>
		/// Initializes a new empty instance of the <see cref="JavaScriptResponse" /> class.
		/// </summary>
		public JavaScriptResponse() { }
		public JavaScriptResponse(string message, bool success, object result) {
			Message = message;
			Success = success;
			Result = result;
		}
	}
}
