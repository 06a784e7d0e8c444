/*
 * Manages the softphone: the client object, a login status that raises an event on change, and a
 * background login. Login looks up the VoIP user for the current login, creates and opens a phone
 * line, and maps the line's registration state onto the status. Recording settings are then read
 * from the database in the same task. Calls from command notifications are accepted only when the
 * client exists, has a line and the status is Logged.
 */
using System;
using System.Threading.Tasks;
using Ozeki.VoIP;
using VPhone.Data;
using VPhone.Data.Allaren;
using VPhone.Framework;
using VPhone.Logic;
using VPhone.Logic.Voip;
using VPhone.Models;

namespace VPhone {
    partial class Program {
        private static VoipStatus _voipStatus;

        public static event EventHandler VoipStatusChanged;
        public static bool CanAccessVoip {
            get => false;
            private set { }
        }
        public static IAllarenVoip Voip { get; private set; }
        public static VoipStatus VoipStatus {
            get => _voipStatus;
            set {
                if (_voipStatus != value) {
                    _voipStatus = value;
                    VoipStatusChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A client with no line, or a line not yet registered, blocks incoming call commands.
        /// </summary>
        public static bool VoipEnabled => Voip != null && Voip.HasAnyLine && VoipStatus == VoipStatus.Logged;

        /// <summary>
        /// A failure here is logged and swallowed, so startup continues without VoIP instead of
        /// aborting.
        /// </summary>
        private static void InitializeVoip() {
            try {
                Ozeki.Common.LicenseManager.Instance.SetLicense("OZEKI-LICENSE-ID-PLACEHOLDER", "OZEKI-LICENSE-KEY-PLACEHOLDER");
                Voip = new Phone();
            }
            catch (Exception) {
                LogManager.Log(null, ResourcesClasses.ExceptionNames.VoipException);
                CanAccessVoip = false;
            }
        }

        private static void LoginVoipOnBackground() {
            var user = UserRepository.GetVoipUser(ApplicationInfo.AllarenUserLogin);
            // The task uses the client captured here, not whatever the property holds when the
            // task runs.
            var voip = Voip;

            // With no VoIP user the status keeps its current value and no task starts.
            if (user != null) {
                // Set before the task starts, so listeners see a login in progress at once.
                VoipStatus = VoipStatus.Loging;

                var task = new Task(() => {
                    try {
                        var line = voip.CreatePhoneLine(user);
                        // Registered before the line is opened, so the first state changes are not
                        // missed; they may arrive on other threads.
                        line.StateChanged += (s, e) => {
                            // Any state not listed leaves the status as it is.
                            VoipStatus = e.Value switch {
                                RegState.Error => VoipStatus.Error,
                                RegState.NotRegistered => VoipStatus.Error,
                                RegState.RegistrationSucceeded => VoipStatus.Logged,
                                RegState.RegistrationRequested => VoipStatus.Loging,
                                _ => VoipStatus
                            };
                        };
                        voip.OpenPhoneLine(line);
                    }
                    catch (Exception) {
                        VoipStatus = VoipStatus.Error;
                        LogManager.Log(null, ResourcesClasses.ExceptionNames.VoipPhoneLineException);
                    }

                    // Runs whether the line opened or failed, since the catch above does not leave
                    // the task.
                    ApplicationInfo.CommonRecordsDirectory = Database.GetCommonRecordDirectory();
                    ApplicationInfo.RecordAutoStart = Database.GetRecordAutoStart();
                    ApplicationInfo.RecordBitRate = Database.GetRecordBitRate();
                });

                task.Start();
            }
        }
    }
}
