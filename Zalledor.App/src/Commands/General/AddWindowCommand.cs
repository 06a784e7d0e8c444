/*
 * Lets the user add a non-dialog window to the active desktop. Execute collects the desktop's
 * window identities and drops the dialog types. With exactly one candidate it adds that one
 * directly. Otherwise it fills the private ViewModel with Element rows, shows it in a dynamic
 * window, and takes the focused row if the dialog returns true. ViewModel holds the rows and the
 * focused-row state that CanAdd reads. Element wraps one identity and shows its caption as the
 * Name column.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.App.Windows;
using Zalledor.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ELMEVEX.App.Windows;
using ELMEVEX.ComponentModel;
using ELMEVEX.UI.Desktop.Controls.Panels;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.General
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.AccessOption)]
    internal class AddWindowCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Podstawowe;
        public override string Caption => Names.AddWindowCommand_Caption_Dodaj_menu_lub_widget;
        public override object Image => AllarenIcons.WindowAdd;
        public override float Order => 3;

        public override void Execute()
        {
            var desktop = MainWindow.ActiveDesktop;
            // Dialog-type windows are removed before both the single-candidate shortcut and the
            // picker, so neither path can add one.
            var list = desktop.WindowsProvider.GetIdentities()
                .Where(x => x.Definition.WindowType != AppWindowType.Dialog)
                .ToList();

            AppWindowIdentity selectedWindow = null;
            // A single candidate is taken without the Available filter applied below. With zero
            // candidates the picker opens empty, and no window is added.
            if (list.Count == 1) selectedWindow = list[0];
            else
            {
                var vm = new ViewModel();
                vm.Windows.AddRange(list
                    .Where(x => !(x.Definition is AllarenAppWindowDefinitionBase d) || d.Available)
                    .Select(x => new Element(x)));

                // Both a true dialog result and a non-null focused row are needed. Otherwise
                // selectedWindow stays null and nothing is added.
                if (AllarenUIManager.CreateDynamicWindow(vm).ShowDialog() == true && vm.WindowsFocusedRow != null)
                    selectedWindow = vm.WindowsFocusedRow.Identity;
            }

            // This runs before the null check, so a tabbed desktop is unlocked even when no window
            // ends up selected.
            if (desktop.ViewType == DocumentManagerViewType.Tabbed) desktop.ViewLocked = false;
            if (selectedWindow != null) desktop.AddWindow(selectedWindow, true);
        }


        [UIWindow(UIWindowType.NonModal)]
        [UIController]
        [UIDisplay(typeof(Zalledor.UI.Core.Resources.Names))]
        private class ViewModel : BindableObject
        {
            private Element _windowsFocusedRow;

            [UIList(Editable = false, FocusedRowProperty = nameof(WindowsFocusedRow), ViewType = UIListViewType.Grid, ShowMenu = false, ShowFind = true, ReadOnly = true, EnterCommand = "Add")]
            public IList<Element> Windows { get; } = new List<Element>();
            [Browsable(false)]
            public Element WindowsFocusedRow
            {
                get => _windowsFocusedRow;
                set
                {
                    // Assigning the same instance again raises no change notification.
                    if (_windowsFocusedRow != value)
                    {
                        _windowsFocusedRow = value;
                        CallPropertyChanged(nameof(WindowsFocusedRow));
                    }
                }
            }

            public void Add()
            {
            }

            public bool CanAdd()
            {
                // Returns false until a row is focused, so Add depends on a selection.
                return WindowsFocusedRow != null;
            }

            public void Cancel()
            {
            }
            public override string ToString()
            {
                return Names.AddWindowCommand_Caption_Dodaj_menu_lub_widget;
            }
        }

        private class Element
        {
            [Browsable(false)]
            public AppWindowIdentity Identity { get; }

            [UIListColumn(96)]
            public string Name => Identity.Definition.Caption;

            public Element(AppWindowIdentity identity)
            {
                // Rejects a null identity so that Name never dereferences a null Identity.
                AllarenGuard.ArgumentNotNull(identity, nameof(identity));
                Identity = identity;
            }
        }
    }
}
