/*
 * Turns a B2B bot service on and off from one developer command, holding the running instance in a
 * field whose null state also picks the caption. Starting first shows a settings dialog that loads
 * the URLs and arguments from stored settings and saves them back on confirmation. The values then
 * reach the service as the named arguments "urls" and "args". A stop and a failed start both reset
 * the field, so the next run starts over.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Zalledor.App.Attributes;
using Zalledor.App.Bot;
using Zalledor.Collections;
using Zalledor.Services.Bot;
using Zalledor.Settings;
using Zalledor.UI;
using Zalledor.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    class StartStopB2BServiceCommand : AllarenAppCommand
    {
        /// <summary>
        /// Null means this command has no running service; a non-null value makes Execute stop it.
        /// </summary>
        private B2BBotService _service;


        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => _service == null ? "Start B2B" : "Stop B2B";
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute()
        {
            if (_service != null)
            {
                try
                {
                    _service.Stop();
                }
                finally
                {
                    // Cleared even when Stop throws, so a failing stop still lets the next run
                    // start a new service.
                    _service = null;
                }
            }
            else
            {
                var settings = new Settings();
                // Any result other than true, such as a cancel, returns without starting anything.
                if (AllarenUIManager.ShowViewDialog(settings) != true)
                    return;

                try
                {
                    var arguments = new BotServiceArguments();
                    ((AllarenCustomArguments)arguments)["urls"] = settings.Urls;
                    ((AllarenCustomArguments)arguments)["args"] = settings.Args;

                    _service = new B2BBotService();
                    _service.Start(arguments);
                }
                catch
                {
                    // A failed start leaves the field null before the exception propagates, so the
                    // caption stays on the start text.
                    _service = null;
                    throw;
                }
            }
        }

        private class Settings : AllarenViewModelWithSettings
        {
            [UILayout(56), Required] public string Urls { get; set; }
            [UILayout(60)] public string Args { get; set; }

            public Settings()
            {
                var settings = SettingsManager.CreateContext();
                Urls = settings.TryGetValueDefault<string>(nameof(Urls), null);
                Args = settings.TryGetValueDefault<string>(nameof(Args), null);

                // A missing or empty stored URL falls back to a fixed local address.
                if (string.IsNullOrEmpty(Urls))
                    Urls = "https://localhost:5225";
            }

            [UICommand(UICommandSection.Right, order: 74)]
            public IUICommandResult Start()
            {
                var settings = SettingsManager.CreateContext();
                // Stores the entered values for the next opening and ends the dialog with an OK
                // result, which Execute treats as confirmation.
                settings[nameof(Urls)] = Urls;
                settings[nameof(Args)] = Args;
                return UICommand.RequestOk();
            }

            public override string ToString() => "Start B2B";
        }
    }
}
