/*
 * Status-bar command whose caption counts exceptions from the last two minutes and whose context
 * menu lists them. Refresh hides it once the newest exception is older than two minutes, and
 * reloads the list only when the newest exception time changes. Execute opens a menu of those
 * exceptions, each showing full details on click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.StatusBar
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Status)]
    class LastExceptionsCommand : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        /// <summary>
        /// Newest exception time seen so far. Comparing against it avoids rebuilding the list on
        /// every refresh.
        /// </summary>
        DateTime _lastExceptionTime;
        System.Collections.Generic.IList<AllarenExceptionHandler.ExceptionInfo> _lastExceptions;
        string _caption = "0";
        IUICommandStatus _status = UICommandStatus.UnavailableHidden;

        public override Guid GroupId => AllarenAppCommandGroupIds.Status;
        public override string Caption => _caption;
        public override object Image => AllarenIcons.Error;
        public override float Order => 4;

        public override IUICommandStatus Status => _status;

        public LastExceptionsCommand() { }

        public override void Execute()
        {
            if (_lastExceptions == null || _lastExceptions.Count == 0)
                return;

            var cms = new ContextMenuStrip();
            // Messages are shortened to 120 characters, and a null message gives an empty item.
            foreach (var item in _lastExceptions)
                cms.Items.Add(item.Exception.Message?.EllipsisTo(120) ?? string.Empty, null, (s, e) => AllarenUIManager.ShowException(null, item.Exception));

            // Disposal is queued through BeginInvoke so the strip is not disposed inside its own
            // Closed handler.
            cms.Closed += (s, e) => cms.BeginInvoke(new Action(cms.Dispose));
            cms.Show(Cursor.Position);
        }

        public void Refresh()
        {
            var now = DateTime.Now;
            var lastExceptionTime = AllarenExceptionHandler.GetLastExceptionTime();
            var since = now.AddMinutes(-2);

            // For example, if the newest exception is three minutes old, state is cleared once,
            // and the null check keeps later refreshes from repeating it.
            if (lastExceptionTime < since)
            {
                if (_lastExceptions != null)
                {
                    _caption = "0";
                    _status = UICommandStatus.UnavailableHidden;
                    _lastExceptions = null;
                }

                return;
            }

            if (lastExceptionTime != _lastExceptionTime)
            {
                _lastExceptionTime = lastExceptionTime;
                // Only exceptions at or after the two-minute cutoff are kept. The status is shown
                // only when that list is non-empty.
                _lastExceptions = AllarenExceptionHandler.GetLastExceptions().Where(x => x.Time >= since).ToList();
                _caption = _lastExceptions.Count.ToString();
                _status = UICommandStatus.CreateAbsolute(_lastExceptions.Count > 0);
            }
        }
    }
}
