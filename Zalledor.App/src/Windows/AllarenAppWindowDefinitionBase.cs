/*
 * Base for window definitions: it builds a window's content, keeps construction errors from
 * reaching the desktop, and records which page was shown. The interface entry
 * CreateContent(AppDesktopWindow) calls CreateObjectContent. Its default calls the
 * Control-returning CreateContent hook, which returns null unless overridden, and subclasses
 * override either level. A failure is turned into an error control, the read permission of a
 * ZalledorPage is demanded, and the shown page is logged by kind.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ELMEVEX.App.Windows;
using Zalledor.UI;
using Zalledor.UI.Forms;
using Zalledor.UI.Views.Native;
using Zalledor.Collections;

namespace Zalledor.App.Windows
{
    public abstract class AllarenAppWindowDefinitionBase : IAppWindowDefinition
    {
        public abstract AppWindowType WindowType { get; }
        public abstract Guid GroupId { get; }
        public abstract String Caption { get; }

        public virtual Object Image => null;
        public virtual Single Order => 10000;

        public virtual Boolean Available => true;
        public virtual Boolean SupportDuplication => false;
        public virtual String VariantId => null;

        public Object CreateContent(AppDesktopWindow window)
        {
            // Activity logging is suppressed while content is built and resumed in finally, even
            // if building the error control fails.
            AllarenActivityLogger.Suppress();
            Object result;
            try
            {
                var args = new AllarenAppWindowCreateArguments(window);
                result = CreateObjectContent(args);
            }
            catch (Exception e)
            {
                // Any exception becomes a user control that shows the message as a link; clicking
                // it opens the full exception.
                var errorColor = AllarenColors.Danger.ToColor();
                var link = new LinkLabel
                {
                    Text = e.Message,
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleCenter,
                    LinkColor = errorColor,
                    VisitedLinkColor = errorColor,
                    ActiveLinkColor = errorColor,
                    LinkBehavior = LinkBehavior.HoverUnderline,
                    Dock = DockStyle.Fill
                };
                link.LinkArea = new LinkArea(0, link.Text.Length);
                link.LinkClicked += (s, args) => AllarenUIManager.ShowException(this, e);

                result =
                    new UserControl
                    {
                        Controls =
                        {
                            link
                        },
                        Font = new Font("Verdana", 8.25f)
                    };
            }
            finally
            {
                AllarenActivityLogger.Resume();
            }

            (result as ZalledorPage)?.ReadPermission?.Demand();

            // The permission demand above is outside the try, so a denial propagates to the caller
            // and nothing is logged. For controls, the first NativeViewContainer anywhere in the
            // tree wins, then a top-level DynamicView, else the control itself. Non-control
            // results, including null, are logged as view models.
            if (result is Control c)
            {
                var nativeView = EnumerableExtensions.Recursive(c, x => x.Controls.Cast<Control>()).OfType<NativeViewContainer>().FirstOrDefault();
                if (nativeView != null)
                    AllarenActivityLogger.LogNativePageShown(nativeView.ViewContext, Caption);
                else if (result is FenraNix.UI.WinForms.Controls.Views.DynamicView dynamicView)
                    AllarenActivityLogger.LogViewModelPageShown(dynamicView.ViewContext?.ViewModel, Caption);
                else
                    AllarenActivityLogger.LogCustomPageShown(c, Caption);
            }
            else
                AllarenActivityLogger.LogViewModelPageShown(result, Caption);

            return result;
        }
        public virtual Object CreateObjectContent(AllarenAppWindowCreateArguments arguments)
        {
            return CreateContent(arguments);
        }
        public virtual Control CreateContent(AllarenAppWindowCreateArguments arguments)
        {
            return null;
        }
        /// <summary>
        /// The base behaviour throws when duplication is unsupported and otherwise copies nothing.
        /// </summary>
        public virtual void CopyContentState(AppDesktopWindow window, AppWindowIdentity newInstanceIdentity)
        {
            if (!SupportDuplication) throw new NotSupportedException();
        }
    }
}
