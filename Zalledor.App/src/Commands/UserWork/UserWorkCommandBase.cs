/*
 * Gives the work commands one status rule. They are hidden when the license lacks the feature or
 * the setting is off; otherwise IsAvailale decides.
 */
using Zalledor.Data.DB;
using Zalledor.License;
using Zalledor.Modules.Users.Works;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.UserWork
{
    internal abstract class UserWorkCommandBase : AllarenAppCommandWithAutoRefresh
    {
        public sealed override IUICommandStatus Status
        {
            get
            {
                if (!ApplicationInfo.License.HasCzasozliczarka() || !Zalledor.Settings.AllarenSettings.CzyWlaczonaCzasozliczarka())
                    return UICommandStatus.UnavailableHidden;

                return UICommandStatus.Create(IsAvailale);
            }
        }
        /// <summary>
        /// Status is sealed, so subclasses change availability only by overriding this property,
        /// which defaults to true.
        /// </summary>
        protected virtual bool IsAvailale => true;
    }
}
