/*
 * Builds a fill-docked About panel once, in its constructor. It is a vertical flow of labels for
 * the product name, program version, database version and licence state, followed by a link that
 * starts licence registration. Every value is read when the control is created and is not
 * refreshed afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalledor.App.Registration;
using Zalledor.Data.DB;

namespace Zalledor.App.Windows.Internal
{
    /// <summary>
    /// Ekran "O programie": nazwa i wersja programu, wersja bazy danych, stan licencji oraz
    /// odnośnik do rejestru licencji.
    /// </summary>
    internal sealed class AboutScreen : UserControl
    {
        public AboutScreen()
        {
            Dock = DockStyle.Fill;
            Padding = new Padding(20);

            // WrapContents off keeps every item in one column, and AutoScroll adds a scrollbar
            // when the panel is too short to show them all.
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            layout.Controls.Add(new Label { AutoSize = true, Text = ApplicationInfo.ProductName, Font = new Font(Font.FontFamily, 16f, FontStyle.Bold) });
            layout.Controls.Add(new Label { AutoSize = true, Text = "Wersja programu: " + ApplicationInfo.AllarenBuildVersionWithPatchString });
            layout.Controls.Add(new Label { AutoSize = true, Text = "Wersja bazy danych: " + GetDatabaseVersion() });
            layout.Controls.Add(new Label { AutoSize = true, Text = ApplicationInfo.License.IsValid ? "Licencja ważna do: " + ApplicationInfo.License.LicenseUntil.ToShortDateString() : "Program nie jest zarejestrowany." });

            var register = new LinkLabel { AutoSize = true, Text = Core.Resources.Names.AboutScreen_RegisterStatus };
            register.LinkClicked += (s, e) => AllarenLicenseUIManager.Register();
            layout.Controls.Add(register);

            Controls.Add(layout);
        }

        private static string GetDatabaseVersion()
        {
            var patch = DbManager.AllarenDatabasePatch;
            var version = DbManager.AllarenDatabaseVersion.ToString("yyyy.MM.dd");
            // A zero patch is left out, so the result is the formatted date alone. A patch of 3
            // appends ".3" after the date.
            return patch == 0 ? version : version + "." + patch;
        }
    }
}
