/*
 * Builds a UIMenu with one item per endpoint returned by GetAddresses. No window opens when the
 * menu is built. Each item holds a lambda that calls ShowView with its own address when picked.
 */
using Zalledor.App.Attributes;
using Zalledor.Services.Lite;
using System;
using System.Collections.Generic;

namespace Zalledor.App.Commands.Diagnostics
{
    /// <summary>
    /// Offers a menu of fixed service addresses; picking one opens a Allaren Lite view bound to that
    /// address.
    /// </summary>
    [AllarenAppCommandExport]
    public class OpenLocalAllarenLiteAppCommand : AllarenAppListReportCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override object Image => Zalledor.UI.AllarenIcons.Allaren;
        public override string Caption => "Local Allaren Lite";
        public override FenraNix.UI.IUICommandStatus Status => base.GetStatusForAllarenService();

        public override FenraNix.UI.IUICommandResult ExecuteWithResult()
        {
            var result = new FenraNix.UI.UIMenu();

            foreach (var address in GetAddresses())
                result.Add(null, address, () => ShowView(address));

            return result;
        }

        /// <summary>
        /// Each pick constructs a new AllarenLiteAppViewModel and shows it in a modeless window, so
        /// the main window stays usable.
        /// </summary>
        private static FenraNix.UI.IUICommandResult ShowView(string address)
            => FenraNix.UI.UICommand.ShowWindow(new AllarenLiteAppViewModel(address), FenraNix.UI.UIWindowOptions.Modeless);
        /// <summary>
        /// Lazily yields the fixed endpoints in menu order; adding a yield here adds a menu item.
        /// </summary>
        private static IEnumerable<string> GetAddresses()
        {
            yield return "http://localhost:5000";
            yield return "https://lite.sample-host.example";
            yield return "https://lite-beta.sample-host.example";
            yield return "https://lite-alfa.sample-host.example";
            yield return "https://lite-dev.sample-host.example";
        }
    }
}
