/*
 * Starts the deferred posting queue from the diagnostics group under a progress window, with all
 * three ledger flags set and the window's cancellation token passed to the controller.
 */
using Zalledor.App.Attributes;
using Zalledor.Logic;
using Zalledor.Logic.Controllers.KsiegaHandlowa;
using Zalledor.Logic.DTO.KsiegaHandlowa;
using Zalledor.Services.UI;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    internal class KHQueueExecute : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => "Odroczone księgowanie";

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute() => AllarenUIManager.ShowProgress(this, "Odroczone księgowanie", (iterateDelegate, cancellationToken) =>
          {
              var dto = new KsiegaHandlowaKolejkaUruchomienieDTO
              {
                  CancellationToken = cancellationToken,
                  KsiegaHandlowa = true,
                  RejestrVat = true,
                  KsiegaPrzychodowIRozchodow = true,
              };

              // Progress is ensured before CreateProxy, which links it to the window's iterate
              // delegate. Disposing the proxy after the controller call ends that link.
              dto.Progress = dto.Progress ?? new ApiProgress();
              using (dto.Progress.CreateProxy(iterateDelegate))
                  ControllerService.GetController<ICKsiegaHandlowa>()
                  .UruchomKolejkeAutomatycznegoKsiegowania(dto);
          });
    }
}
