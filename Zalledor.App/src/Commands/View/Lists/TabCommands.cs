/*
 * Commands on a desktop window's tab menu that copy, delete and rename the tab. Copy and delete
 * are shown only for windows whose definition is an AllarenAppWindowDefinitionBase that supports
 * duplication. Delete is also hidden for the default instance, so only extra instances can be
 * removed. A copy gets a new identity registered with AllarenAppDocumentManager plus a copy of the
 * content state. Delete unregisters the instance and closes the window. Rename changes the caption
 * and passes the new name to AllarenAppWindowManager.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.App.Windows;
using Zalledor.App.Windows.Documents;
using Zalledor.UI;
using System;
using System.Collections.Generic;
using FenraNix.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Commands.View.Lists
{
    [AllarenAppWindowCommandExport]
    public class CopyDocumentCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokMenu;

        public override string Caption => Names.CopyDocumentCommand_Caption_Kopiuj_zakladke;
        public override object Image => AllarenIcons.Copy;

        public override float Order => 0;

        /// <summary>
        /// Hidden for windows whose definition is not a AllarenAppWindowDefinitionBase or does not
        /// support duplication.
        /// </summary>
        public override IUICommandStatus Status
        {
            get
            {
                var definition = this.DesktopWindow?.Identity.Definition as AllarenAppWindowDefinitionBase;
                if (definition == null || !definition.SupportDuplication)
                    return UICommandStatus.UnavailableHidden;

                return UICommandStatus.Available;
            }
        }

        #endregion


        #region Methods

        public override void Execute()
        {
            var window = this.DesktopWindow;
            if (window == null)
                return;

            var definition = window.Identity.Definition as AllarenAppWindowDefinitionBase;
            if (definition == null)
                return;

            // Default name is the tab's caption (as renamed), else the definition caption, with a
            // copy suffix.
            var name = AllarenDataHelper.FirstNotNullOrEmpty(window.Caption, window.Identity.Definition.Caption) + " - " + Zalledor.ResourcesClasses.Names.Copy;
            // Opens the TextD dialog with the proposed name. Its result is converted to string, or
            // null when the conversion fails.
            name = AllarenDataHelper.TryChangeTypeDefault<string>(DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("TextD", name, new Dictionary<string, string> { { "title", Zalledor.App.Resources.Names.CopyDocumentCommand_Execute_Nazwa_zakladki } }), null);
            name = name?.Trim();
            // A blank name, or one equal to AllarenBoxes.NullString, stops the copy before
            // anything is registered.
            if (string.IsNullOrWhiteSpace(name) || name == AllarenBoxes.NullString)
                return;

            // The new identity keeps the source's definition and address, but gets a new Guid as
            // instance ID and the chosen name.
            var identity = new AppWindowIdentity(window.Identity.Definition, window.Identity.Address, Guid.NewGuid(), name);
            // The identity returned by registration replaces the local one and is used for both
            // the content copy and the new window.
            identity = AllarenAppDocumentManager.RegisterUserInstance(window.Desktop, identity);
            // Content state is copied to the new identity before the window is added to the
            // desktop.
            definition.CopyContentState(window, identity);

            window.Desktop.AddWindow(identity, true);
        }

        #endregion
    }

    [AllarenAppWindowCommandExport]
    public class RemoveDocumentCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokMenu;

        public override string Caption => Zalledor.ResourcesClasses.Names.DeleteFold;
        public override object Image => AllarenIcons.CrossRed;

        public override float Order => 2;

        public override IUICommandStatus Status
        {
            get
            {
                var definition = this.DesktopWindow?.Identity.Definition as AllarenAppWindowDefinitionBase;
                // On top of the copy conditions, the default instance of a window is hidden from
                // deletion.
                if (definition == null || !definition.SupportDuplication || AllarenAppWindowManager.IsDefaultWindowInstance(this.DesktopWindow))
                    return UICommandStatus.UnavailableHidden;

                return UICommandStatus.Available;
            }
        }

        #endregion


        #region Methods

        public override void Execute()
        {
            var window = this.DesktopWindow;
            if (window == null)
                return;

            // Only an explicit Yes continues; No, Cancel or closing the box leaves the tab as it
            // is.
            if (AllarenUIManager.ShowMessageBox(Zalledor.App.Resources.Names.RemoveDocumentCommand_Execute_Czy_na_pewno_usunac_zakladke, Zalledor.ResourcesClasses.Names.Warning, System.Windows.Forms.MessageBoxButtons.YesNoCancel) != System.Windows.Forms.DialogResult.Yes)
                return;

            // Unregisters the instance first, then hands window.Close to AllarenUIManager.Post
            // instead of calling it directly.
            AllarenAppDocumentManager.UnregisterUserInstance(window);
            AllarenUIManager.Post(window.Close);
        }

        #endregion
    }

    [AllarenAppWindowCommandExport]
    public class RenameDocumentCommand: AllarenAppCommand
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.WidokMenu;

        public override string Caption => Zalledor.App.Resources.Names.RenameDocumentCommand_Caption_Zmien_nazwe_zakladki;
        public override object Image => AllarenIcons.TextEdit;

        public override float Order => 1;

        #endregion


        #region Methods

        public override void Execute()
        {
            var window = this.DesktopWindow;
            if (window == null)
                return;

            // True when the window is the default instance; in that case the dialog title asks for
            // the default tab name instead of a plain tab name.
            var hasCustomCaption = AllarenAppWindowManager.IsDefaultWindowInstance(window);
            var saveCaption = window.Caption;
            var name = AllarenDataHelper.TryChangeTypeDefault<string>(DialogManager.DefaultObjectDetailsDialogProvider.ShowDialog("TextD", saveCaption, new Dictionary<string, string> { { "title", hasCustomCaption ? Zalledor.App.Resources.Names.RenameDocumentCommand_Execute_Domyslna_nazwa_zakladki : Zalledor.ResourcesClasses.Names.FoldName } }), null);

            // An empty or whitespace answer falls back to the definition's caption; for example,
            // clearing the field resets the tab to its definition caption.
            name = AllarenDataHelper.FirstNotNullOrEmptyWhiteSpace(name, window.Identity.Definition.Caption);

            // Stops when no usable name remains or the name matches the current caption, so an
            // unchanged name writes nothing.
            if (string.IsNullOrWhiteSpace(name) || name == AllarenBoxes.NullString || saveCaption == name)
                return;

            window.Caption = name;
            // The window caption is set first, and then the manager records the new name for this
            // instance.
            AllarenAppWindowManager.RenameInstance(this.DesktopWindow, name);
        }

        #endregion
    }
}
