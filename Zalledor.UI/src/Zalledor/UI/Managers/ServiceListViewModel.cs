/*
 * Lists the local services from Service.Services as bindable rows and lets a dialog stop or start
 * the focused one. Each row reads its state from its service on every read, so after Start or Stop
 * the row's Refresh raises the change that repaints the State column. CanStart and CanStop enable
 * the commands by the focused service's running flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ELMEVEX.Threading;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using Zalledor.ResourcesClasses;

namespace Zalledor.Services.Services
{
    /// <summary>
    /// The local services (Service.Services, as the window opens) with their state; the window's
    /// buttons stop and start again the focused one, as the bot window's Start and Stop do.
    /// </summary>
    [UIWindow(UIWindowType.Dialog)]
    [UIController]
    public class ServiceListViewModel : BindableObjectBase
    {
        private ServiceRow _focusedService;

        [UIList(ReadOnly = true, ShowMenu = false, FocusedRowProperty = nameof(FocusedService))]
        public IList<ServiceRow> Services { get; }

        [Browsable(false)]
        public ServiceRow FocusedService
        {
            get => _focusedService;
            set
            {
                // Raises the change only when a different row is set, so setting the same row
                // again notifies nothing.
                if (_focusedService != value)
                {
                    _focusedService = value;
                    CallPropertyChanged(nameof(FocusedService));
                }
            }
        }

        /// <summary>
        /// The first row is focused, as the list shows it.
        /// </summary>
        public ServiceListViewModel()
        {
            // Service.Services is read once here; services added later do not appear in this list.
            Services = new BindingList<ServiceRow>(Service.Services.Select(x => new ServiceRow(x)).ToList());
            // Sets the field rather than the property, so no change is raised; it is null when
            // there are no services.
            _focusedService = Services.FirstOrDefault();
        }

        public void Start()
        {
            // Has no null check; it relies on CanStart, which is false when nothing is focused.
            FocusedService.Service.Start();
            FocusedService.Refresh();
        }
        /// <summary>
        /// With no focused row, ?. yields null, and null == false is false, so CanStart and CanStop
        /// both disable.
        /// </summary>
        public bool CanStart() => FocusedService?.Service.IsRunning == false;

        public void Stop()
        {
            FocusedService.Service.Stop();
            FocusedService.Refresh();
        }
        public bool CanStop() => FocusedService?.Service.IsRunning == true;

        public override string ToString() => Names.LocalServices;

        public class ServiceRow : BindableObjectBase
        {
            [Browsable(false)]
            public Service Service { get; }

            [UIListColumn(0)]
            public string Name => Service.GetType().Name;
            [UIListColumn(1)]
            public string State => Service.IsRunning ? Names.Active : Names.Unactive;

            public ServiceRow(Service service)
            {
                Service = service;
            }

            /// <summary>
            /// State is computed, so only this notification makes the bound column read it again.
            /// </summary>
            internal void Refresh() => CallPropertyChanged(nameof(State));
        }
    }
}
