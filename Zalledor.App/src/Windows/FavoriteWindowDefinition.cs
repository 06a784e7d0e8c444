/*
 * Wraps another window definition as a favorite entry. It reports the wrapped definition's type,
 * caption, image, order and variant, but its own group, and it always allows duplication.
 */
using System;
using System.Windows.Forms;
using ELMEVEX.App.Windows;
using FenraNix;

namespace Zalledor.App.Windows
{
    class FavoriteWindowDefinition : AllarenAppWindowDefinitionBase
    {
        public IAppWindowDefinition RootDefinition { get; private set; }
        public Int32 FavoriteDefinitionID { get; }

        public override AppWindowType WindowType => RootDefinition.WindowType;
        public override Guid GroupId => AllarenAppWindowGroupIds.MojeZakladki;
        public override String Caption => RootDefinition.Caption;
        public override Object Image => RootDefinition.Image;
        public override Single Order => RootDefinition.Order;

        /// <summary>
        /// Definitions from outside the Allaren base type are always reported unavailable.
        /// </summary>
        public override Boolean Available => RootDefinition is AllarenAppWindowDefinitionBase d && d.Available;
        public override Boolean SupportDuplication => true;
        public override String VariantId => RootDefinition.VariantId;

        /// <summary>
        /// FavoriteDefinitionID is stored as given; only the wrapped definition is checked for
        /// null.
        /// </summary>
        public FavoriteWindowDefinition(Int32 favoriteDefinitionID, IAppWindowDefinition definition)
        {
            AllarenGuard.ArgumentNotNull(definition, nameof(definition));

            FavoriteDefinitionID = favoriteDefinitionID;
            RootDefinition = definition;
        }
        /// <summary>
        /// An Allaren definition is asked for its object content directly, skipping its own
        /// CreateContent, so error handling and page logging run once, in this wrapper. Other
        /// definitions go through the interface method, and a result that is not a Control throws
        /// InvalidCastException.
        /// </summary>
        public override Object CreateObjectContent(AllarenAppWindowCreateArguments arguments)
        {
            if (RootDefinition is AllarenAppWindowDefinitionBase @base)
                return @base.CreateObjectContent(arguments);

            return (Control)RootDefinition.CreateContent(arguments.Window);
        }
        /// <summary>
        /// A copy of the copied tab takes its content as a copy of the wrapped window would.
        /// </summary>
        public override void CopyContentState(AppDesktopWindow window, AppWindowIdentity newInstanceIdentity)
        {
            (RootDefinition as AllarenAppWindowDefinitionBase)?.CopyContentState(window, newInstanceIdentity);
        }
    }
}
