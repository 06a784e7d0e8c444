using System;
using System.Collections.Generic;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// An HTML page for a web view control. The host shows Html, runs InitScript once the page has
    /// loaded and lets page scripts call the public methods of ScriptObject by name
    /// (ScriptObject.invokeMethodAsync('Name', args...)). Scripts injected while no page is
    /// attached wait, and run in order after InitScript.
    /// </summary>
    public class WebComponent
    {
        private readonly List<string> _pendingScripts = new List<string>();
        private Action<string> _executeScript;

        public string Html { get; }
        public object ScriptObject { get; }
        public string InitScript { get; }

        public WebComponent(string html, object scriptObject, string initScript = null)
        {
            Html = html;
            ScriptObject = scriptObject;
            InitScript = initScript;
        }

        public void InjectScript(string script)
        {
            if (string.IsNullOrEmpty(script))
                return;

            if (_executeScript != null)
                _executeScript(script);
            else
                _pendingScripts.Add(script);
        }

        /// <summary>
        /// Called by the host when the page has loaded: runs InitScript, then the waiting scripts;
        /// later injections go straight to the page.
        /// </summary>
        public void Attach(Action<string> executeScript)
        {
            _executeScript = executeScript;
            if (!string.IsNullOrEmpty(InitScript))
                executeScript(InitScript);

            foreach (var script in _pendingScripts)
                executeScript(script);
            _pendingScripts.Clear();
        }

        /// <summary>
        /// Called by the host when the page is gone; scripts wait for the next page.
        /// </summary>
        public void Detach()
        {
            _executeScript = null;
        }
    }
}
