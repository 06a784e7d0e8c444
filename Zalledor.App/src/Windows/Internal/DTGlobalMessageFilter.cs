/*
 * Runs one message-pump step for each filtered message and returns false, so every message is
 * still dispatched.
 */
using System.Windows.Forms;
using Zalledor.App.Windows.Native;

namespace Zalledor.App.Windows.Internal
{
    internal class DTGlobalMessageFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            MDTGlobalMessageFilter.ProcessMessagePump();
            return false;
        }
    }
}
