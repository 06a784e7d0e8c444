/*
 * Wraps the desktop window a content definition is built for. The window must be non-null, and
 * InstanceId is read through its identity on each access.
 */
using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows
{
    public sealed class AllarenAppWindowCreateArguments
    {
        public AppDesktopWindow Window { get; private set; }

        public Guid InstanceId => Window.Identity.InstanceId;

        internal AllarenAppWindowCreateArguments(AppDesktopWindow window)
        {
            AllarenGuard.ArgumentNotNull(window, nameof(window));

            Window = window;
        }
    }
}
