/*
 * Hosts the commands of the main application window: the command provider comes from the window's
 * view model, and refreshing also updates the default app mask colour and the application title.
 * Outside reader mode, each desktop gets a switch command and a matching icon method. These are
 * added to the type descriptor before the base entries.
 */
using System;
using Zalledor.App.Commands;
using Zalledor.UI;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;

namespace Zalledor.App.UI
{
    [UIControllerEvents(OnMenuAttaching = nameof(OnMenuAttaching), OnMenuAttached = nameof(OnMenuAttached), OnMenuDetached = nameof(OnMenuDetached))]
    internal class AllarenAppWindowController : AppCommandController
    {
        private AllarenAppWindowVM MainWindow => (AllarenAppWindowVM)WindowModel;
        public AllarenAppWindowController(AllarenAppWindowVM mainWindow) : base(mainWindow)
        {
        }

        protected override AllarenAppCommandProvider GetCommandProvider() => MainWindow.CommandProvider;

        public override void OnRefresh()
        {
            base.OnRefresh();
            AllarenAppInfo.RefreshDefaultAppMaskColor();
            AllarenAppInfo.RefreshApplicationTitle();
        }

        protected override void BuildTypeDescriptor(TypeDescriptorBuilder builder)
        {
            // In reader mode no desktop switch commands are registered at all.
            if (!MainWindow.ReaderMode)
                AddDesktopSwitchCommands(builder);

            base.BuildTypeDescriptor(builder);
        }

        private void AddDesktopSwitchCommands(TypeDescriptorBuilder builder)
        {
            for (var i = 0; i < MainWindow.Desktops.Count; i++)
            {
                // The for-loop variable is shared across iterations, so each lambda needs its own
                // copy; capturing i would make every command switch to Desktops.Count.
                var index = i;
                // ReSharper disable once RedundantDelegateCreation
                var method = DelegateMethodDescriptor.Create($"SwitchDesktopTo{index}", new Action(() => SwitchDesktop(index)), new Attribute[]
                {
                    new UICommandAttribute(UICommandSection.System, UIKey.None, index)
                    {
                        // This name must match the icon method registered below for the same
                        // index.
                        IconMethod = $"GetSwitchDesktopTo{index}Icon"
                    }
                });
                builder.Methods.Add(method);

                method = DelegateMethodDescriptor.Create($"GetSwitchDesktopTo{index}Icon", new Func<object>(()=>
                {
                    // The icon is resolved on each query, so it follows the active desktop: with
                    // desktop 0 active, index 0 yields "screen_1_active" and index 1 yields
                    // "screen_2".
                    var postfix = MainWindow.ActiveDesktop.Index == index ? "_active" : "";
                    return AllarenIcons.GetIcon($"screen_{index + 1}{postfix}");
                }));
                builder.Methods.Add(method);
            }
        }

        // Methods

        private void SwitchDesktop(int index)
        {
            // The desktop list can shrink after the commands were built, so a stale index is
            // ignored instead of indexing out of range.
            if (MainWindow.Desktops.Count > index)
                MainWindow.Desktops[index].Activate();
        }
    }
}
