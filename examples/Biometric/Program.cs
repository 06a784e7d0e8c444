/*
 * Runs the ZK fingerprint engine end to end. It enrols one finger through the registering form by
 * clicking its buttons and placing the same byte pattern three times, then serializes the
 * resulting template into a memory stream. That stream is loaded into a TemplatesDB under the same
 * ID. The identifying form then gets that store and is shown an enrolled finger, a different one
 * and an empty one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxZKFPEngXControl;
using Zalledor.Services.Biometric;
using Zalledor.Services.Biometric.ZK;

namespace BiometricExample
{
    /// <summary>
    /// Enrols a finger in the registering window (connect and register buttons, three placements
    /// on the stand-in reader), keeps the template in a TemplatesDB, then identifies fingers in the
    /// hidden identifying window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var engine = new ZKBiometricEngine();
            Console.WriteLine("Device exists: " + engine.DeviceExists);

            // The byte cast wraps, so i = 40 gives 280, stored as 24; otherFinger starts 3, 14,
            // 25, so the two patterns differ.
            var finger = Enumerable.Range(0, 64).Select(i => (byte)(i * 7)).ToArray();
            var otherFinger = Enumerable.Range(0, 64).Select(i => (byte)(i * 11 + 3)).ToArray();
            var store = new TemplatesDB();
            var saved = new MemoryStream();

            using (var registering = engine.RegisteringFormInstance())
            {
                registering.IDFor = "employee-17";
                // The handler is attached before the dialog is shown, so the enrolment result
                // lands in saved.
                registering.OnRegisteringSuccessfull += (s, e) =>
                {
                    Console.WriteLine("Enrolled " + e.IDFor);
                    e.FingerprintTemplate.SerializeToStream(saved);
                };
                registering.ShowDialog();
                // The registering instance is cast to Form only so its child controls can be found
                // by name.
                var form = (Form)registering;
                Click(form, "connectBttn");
                Console.WriteLine("Connected, sensor " + registering.SerialNo + " (" + registering.SensorsCount + ")");
                Click(form, "registerBttn");
                var reader = Find<AxZKFPEngX>(form);
                for (var i = 0; i < 3; i++) reader.PlaceFinger(finger);
                // Single throws unless exactly one control in the tree is named statusText.
                Console.WriteLine("Status: " + form.Controls.Find("statusText", true).Single().Text);
                registering.DisconnectFromDevice();
            }

            // The handler left the stream positioned at its end, so it is rewound before
            // RegisterFromStream reads it.
            saved.Position = 0;
            store.RegisterFromStream("employee-17", saved);

            using (var identifying = engine.IdentificatingFormInstance())
            {
                identifying.OnIdentificatedSuccessfully += (s, e) => Console.WriteLine("Identified " + e.IDFor + ", score " + e.Score);
                identifying.OnQualityBad += (s, e) => Console.WriteLine("Bad quality, place the finger again");
                // Handlers are attached first, and the order connect, register templates, start
                // identifying must come before any finger is placed.
                identifying.ShowHidden();
                identifying.ConnectToDevice();
                identifying.RegisterTemplates(store);
                identifying.StartIdentificating();
                var reader = Find<AxZKFPEngX>((Form)identifying);
                Console.WriteLine("Placing the enrolled finger");
                reader.PlaceFinger(finger);
                Console.WriteLine("Placing another finger");
                reader.PlaceFinger(otherFinger);
                Console.WriteLine("Placing a smudge");
                reader.PlaceFinger(new byte[0]);
                identifying.StopIdentificating();
                identifying.DisconnectFromDevice();
            }
        }

        /// <summary>
        /// Single throws if the name matches no control or several, and the cast throws if the
        /// match is not a Button.
        /// </summary>
        private static void Click(Control root, string name)
        {
            ((Button)root.Controls.Find(name, true).Single()).PerformClick();
        }

        /// <summary>The reader is a control inside the window, as the ActiveX would be.</summary>
        private static T Find<T>(Control root) where T : Control
        {
            // Searches depth first and returns the first match, or null when no control in the
            // tree is a T.
            foreach (Control c in root.Controls)
            {
                var found = c as T ?? Find<T>(c);
                if (found != null) return found;
            }
            return null;
        }
    }
}
