/*
 * Switches an AllarenLite bot service on and off from one developer command; the field holding the
 * running instance also selects the caption. Starting first shows a settings dialog whose URLs and
 * arguments are loaded from stored settings and saved back when confirmed. The values are then
 * passed to the service as the named arguments "urls" and "args". A stop and a failed start both
 * null the field, so the following run begins a new service.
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
    class StartStopVLServiceCommand : AllarenAppCommand
    {
        /// <summary>
        /// Null means this command has no running service; a non-null value makes Execute stop it.
        /// </summary>
        private AllarenLiteBotService _service;


        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => _service == null ? "Start AllarenLite" : "Stop AllarenLite";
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
                    // Reset in finally, so a Stop that throws still lets the next run start a new
                    // instance.
                    _service = null;
                }
            }
            else
            {
                var settings = new Settings();
                // Anything other than a true dialog result, such as a cancel, leaves the service
                // stopped.
                if (AllarenUIManager.ShowViewDialog(settings) != true)
                    return;

                try
                {
                    var arguments = new BotServiceArguments();
                    ((AllarenCustomArguments)arguments)["urls"] = settings.Urls;
                    ((AllarenCustomArguments)arguments)["args"] = settings.Args;

                    _service = new AllarenLiteBotService();
                    _service.Start(arguments);
                }
                catch
                {
                    // The field is cleared before rethrowing, so the caption keeps showing the
                    // start text after a failed start.
                    _service = null;
                    throw;
                }
            }
        }

        private class Settings : AllarenViewModelWithSettings
        {
            [UILayout(55), Required] public string Urls { get; set; }
            [UILayout(59)] public string Args { get; set; }

            public Settings()
            {
                var settings = SettingsManager.CreateContext();
                Urls = settings.TryGetValueDefault<string>(nameof(Urls), null);
                Args = settings.TryGetValueDefault<string>(nameof(Args), null);

                // A missing or empty stored URL is replaced by a fixed local default address.
                if (string.IsNullOrEmpty(Urls))
                    Urls = "https://localhost:5225";
            }

            [UICommand(UICommandSection.Right, order: 73)]
            public IUICommandResult Start()
            {
                // Saves the entered values for the next opening, then closes the dialog with an OK
                // result, which Execute takes as confirmation.
                var settings = SettingsManager.CreateContext();
                settings[nameof(Urls)] = Urls;
                settings[nameof(Args)] = Args;
                return UICommand.RequestOk();
            }

            public override string ToString() => "Start Allaren Lite";
        }
    }
}
