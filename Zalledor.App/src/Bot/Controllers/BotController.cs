/*
 * Start and stop a bot manager held by the view model, plus commands to dump the current session,
 * open its folder and force a garbage collection. The manager's Enabled flag is the shared state:
 * Start and Stop flip it and refresh the model, and CanStart and CanStop read it. CloseApplication
 * also disables the manager but does not refresh.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Zalledor.App.Bot.ViewModels;
using Zalledor.UI;
using Zalledor.UI.ViewModels;

using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Bot.Controllers
{
    [UIDisplay(typeof(Resources.Models))]
    class BotController
    {
        /// <summary>
        /// Only CloseApplication sets this, and nothing here sets it back to false.
        /// </summary>
        public bool ForceClose { get; private set; }

        [UICommand(UICommandSection.RecordInstance, UIKey.None, 16)]
        public void Start(BotViewModel model)
        {
            model.Manager.Enabled = true;
            // Refresh runs after the flag changes so the view model reads the new state.
            model.Refresh();
        }
        /// <summary>
        /// CanStart and CanStop are exact opposites, so at any moment only one of the two commands
        /// is allowed.
        /// </summary>
        public bool CanStart(BotViewModel model) => !model.Manager.Enabled;

        [UICommand(UICommandSection.RecordInstance, UIKey.None, 24)]
        public void Stop(BotViewModel model)
        {
            model.Manager.Enabled = false;
            model.Refresh();
        }
        public bool CanStop(BotViewModel model) => model.Manager.Enabled;

        public void CloseApplication(BotViewModel model)
        {
            // The flag is set before the manager is disabled, and unlike Stop no Refresh follows.
            ForceClose = true;
            model.Manager.Enabled = false;
        }

        [DisplayName("Zrzut sesji")]
        [UICommand(40)]
        public void CreateSessionDump()
        {
            var session = AllarenSessionManager.GetCurrentSession();
            var fileName = session.GetDefaultDumpFileName();
            // The dump is written only when SelectNewFile returns true; fileName goes in as the
            // session's default name and is passed by ref.
            if (AllarenUIFileManager.SelectNewFile(ref fileName, "*.zip|*.zip"))
                session.CreateDumpFile(fileName);
        }

        [DisplayName("Otwórz folder bieżącej sesji")]
        [UICommand(51)]
        public void OpenCurrentSessionFolder() => Process.Start(ApplicationInfo.Folders.SessionDirectory);

        [DisplayName("Uruchom Garbage Collector")]
        [UICommand(58)]
        public void GCCollect()
        {
            // This is a blocking, compacting collection of every generation, followed by a wait
            // for the finalizers it queued.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
            GC.WaitForPendingFinalizers();
        }
    }
}
