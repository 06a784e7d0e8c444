/*
 * Command base whose Refresh calls RefreshCore and then always raises CommandChanged, whatever
 * RefreshCore returns; the base RefreshCore does nothing and returns false. An obsolete alias
 * follows.
 */
using System;
using System.ComponentModel;

namespace Zalledor.App.Commands
{
    public abstract class AllarenAppCommandWithAutoRefresh : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        #region IAllarenAppCommandWithAutoRefresh
        public void Refresh()
        {
            RefreshCore();
            OnCommandChanged();
        }
        protected virtual bool RefreshCore()
        {
            return false;
        }
        #endregion
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Please use AllarenAppCommandWithAutoRefresh instead.")]
    public abstract class AllarenAppAutoRefreshCommandBase : AllarenAppCommandWithAutoRefresh
    {
    }
}
