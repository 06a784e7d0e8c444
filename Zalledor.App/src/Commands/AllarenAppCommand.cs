/*
 * Abstract base for application commands, giving every command its display metadata, its owner and
 * its execution path. Caption, image, order, shortcut, group and status are virtual properties
 * with defaults (the type's display name, no image, order 10000, no shortcut, Guid.Empty,
 * Available) that subclasses override. Only this assembly can set the owner, and the owner calls
 * attach and detach hooks and decides where messages are shown. Execution enters through
 * InvokeExecuteInternal, which logs the call and then runs ExecuteWithResult. The helpers turn
 * permissions and application modes into command statuses.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Zalledor.App.Windows;
using Zalledor.Internal.Enums;
using Zalledor.Security;
using Zalledor.UI;
using Zalledor.UI.Views;
using ELMEVEX.App.Windows;
using FenraNix.UI;

namespace Zalledor.App.Commands
{
    [Guid("CFBE7DF2-B654-4B55-8C8B-B9BA54B897B6")]
    public abstract class AllarenAppCommand : IAllarenAppCommand, IMessageHandler
    {
        private object _owner;

        #region Properties

        [EditorBrowsable(EditorBrowsableState.Never)] public event EventHandler CommandChanged;
        public virtual Guid GroupId => Guid.Empty;
        public virtual object Image => null;
        public virtual string Caption => AllarenDisplayHelper.GetDisplayName(GetType());
        public virtual float Order => 10000;
        public virtual UIKey Shortcut => UIKey.None;

        public virtual IUICommandStatus Status => UICommandStatus.Available;
        #endregion

        #region Owner internal

        /// <summary>
        /// Assigning the current value does nothing. When one non-null owner replaces another,
        /// OnOwnerDetached runs while the old owner is still stored, and OnOwnerAttached runs after
        /// the new one is stored. Assigning null detaches before the field is cleared, so the
        /// detach hook can still read the owner it is leaving.
        /// </summary>
        public object Owner
        {
            get => _owner;
            internal set
            {
                if (_owner != value)
                {
                    if (value != null)
                    {
                        if (_owner != null) OnOwnerDetached();
                        _owner = value;
                        OnOwnerAttached();
                    }
                    else
                    {
                        OnOwnerDetached();
                        _owner = value;
                    }
                }
            }
        }
        #endregion


        #region Protected

        protected AppDesktopWindow DesktopWindow => Owner as AppDesktopWindow;
        /// <summary>
        /// Uses the owner itself when it is a main window; otherwise uses the main window of the
        /// owning desktop window's desktop. It is null when the owner is neither.
        /// </summary>
        protected IAppMainWindow MainWindow => Owner as IAppMainWindow ?? DesktopWindow?.Desktop.MainWindow;
        protected object RelatedViewModel => DesktopWindow?.Content;
        #endregion


        #region Methods

        public virtual void Execute()
        {
        }
        /// <summary>
        /// The default runs Execute and returns null, so commands that only override Execute report
        /// no result.
        /// </summary>
        public virtual IUICommandResult ExecuteWithResult()
        {
            Execute();
            return null;
        }

        protected virtual void OnOwnerAttached()
        {
        }
        protected virtual void OnOwnerDetached()
        {
        }
        #endregion


        #region Internal

        /// <summary>
        /// Logs the full type name and the caption before executing, so the log entry is written
        /// even if the command then throws.
        /// </summary>
        internal IUICommandResult InvokeExecuteInternal()
        {
            AllarenActivityLogger.LogCommandInvoke(GetType().FullName, Caption);
            return ExecuteWithResult();
        }


        /// <summary>
        /// Raises CommandChanged on request from within the assembly, so listeners re-read status
        /// and caption without the command changing anything.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ForceRefresh()
        {
            OnCommandChanged();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void OnCommandChanged()
        {
            CommandChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        #region IMessageHandler
        /// <summary>
        /// With an owner attached, the message is shown relative to that owner; without one, it
        /// falls back to an application-level message.
        /// </summary>
        void IMessageHandler.HandleMessage(object context, UIMessage message)
        {
            if (Owner != null)
                AllarenUIManager.ShowMessage(Owner, message.Type, message.Message, message.Title);
            else
                AllarenAppInfo.ShowMessage(message.Type, message.Message, message.Title);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Available when the rule holds. Otherwise the command is hidden by default, or shown as
        /// unavailable when hideUnavailable is false. The two overloads below apply the same
        /// mapping to user permission enums.
        /// </summary>
        protected IUICommandStatus GetStatusFromPermission(PermissionRule rule, bool hideUnavailable = true)
        {
            if (rule.Has())
                return UICommandStatus.Available;

            return hideUnavailable ? UICommandStatus.UnavailableHidden : UICommandStatus.Unavailable;
        }
        protected IUICommandStatus GetStatusFromPermission(eUPRAWNIENIA permission, bool hideUnavailable = true)
        {
            if (UserInfo.HasPermission(permission))
                return UICommandStatus.Available;

            return hideUnavailable ? UICommandStatus.UnavailableHidden : UICommandStatus.Unavailable;
        }
        protected IUICommandStatus GetStatusFromPermission(ePracownikUprawnienie permission, bool hideUnavailable = true)
        {
            if (UserInfo.HasPermission(permission))
                return UICommandStatus.Available;

            return hideUnavailable ? UICommandStatus.UnavailableHidden : UICommandStatus.Unavailable;
        }

        /// <summary>
        /// The status follows the service-mode flag through CreateAbsolute, and the next helper
        /// does the same with the developer-mode flag.
        /// </summary>
        protected IUICommandStatus GetStatusForAllarenService()
        {
            return UICommandStatus.CreateAbsolute(AllarenAppContext.ServiceMode);
        }
        protected IUICommandStatus GetStatusForAllarenDevelopers()
        {
            return UICommandStatus.CreateAbsolute(AllarenAppContext.DeveloperMode);
        }

        /// <summary>
        /// Returns the bottom-left corner of the ribbon link pressed last, so a context menu opens
        /// just below it.
        /// </summary>
        protected System.Drawing.Point GetContextMenuStartPoint()
        {
            return Helpers.AllarenAppRibbonHelper.ContextMenuStartPoint;
        }
        #endregion

        #region UI
        public override string ToString()
        {
            return Caption;
        }
        #endregion
    }

    /// <summary>
    /// Obsolete alias that adds nothing to AllarenAppCommand.
    /// </summary>
    [Obsolete("Please use AllarenAppCommand instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class AllarenAppCommandBase : AllarenAppCommand
    {
    }
}
