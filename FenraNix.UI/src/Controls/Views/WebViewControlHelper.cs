using System;
using System.Linq;
using FenraNix.UI.Annotations;
using Newtonsoft.Json;

namespace FenraNix.UI.Controls.Views
{
    /// <summary>
    /// Helpers the platforms' web views share.
    /// </summary>
    public static class WebViewControlHelper
    {
        /// <summary>
        /// Whether the source is an address to navigate to: always for Url sources; for Html
        /// sources only when the text is itself an absolute address.
        /// </summary>
        public static bool IsUrl(UIWebSourceType sourceType, string source, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(source))
                return false;
            if (Uri.TryCreate(source.Trim(), UriKind.Absolute, out uri))
                return true;
            return sourceType == UIWebSourceType.Url;
        }

        /// <summary>
        /// A script calling the method with the arguments as JSON literals.
        /// </summary>
        public static string MethodCallToJs(string method, params object[] arguments)
        {
            return method + "(" + string.Join(", ", (arguments ?? Array.Empty<object>()).Select(x => JsonConvert.SerializeObject(x))) + ");";
        }
    }
}
