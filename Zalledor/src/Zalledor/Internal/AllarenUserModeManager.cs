using System;
using System.Windows.Forms;
using System.Xml;
using Zalledor.Licensing;

namespace Zalledor.Internal
{
    /// <summary>
    /// Service mode: the technicians' mode, unlocked by a service code the vendor signs (an XML
    /// ServiceModeCode with its ValidUntil date and the vendor's signature). This build holds no
    /// vendor key, so no code unlocks it.
    /// </summary>
    public static class AllarenUserModeManager
    {
        public static bool ServiceModeEnabled { get; private set; }

        /// <summary>
        /// Turns service mode on when the code is a valid, unexpired service code.
        /// </summary>
        public static bool ActivateServiceMode(string code)
        {
            if (string.IsNullOrWhiteSpace(code) || !AllarenVendorSignature.Verify(code.Trim()))
                return false;

            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(code.Trim());
            if (document.DocumentElement?.Name != "ServiceModeCode" ||
                !DateTime.TryParse(document.DocumentElement["ValidUntil"]?.InnerText, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var validUntil) ||
                validUntil < DateTime.Now)
                return false;

            ServiceModeEnabled = true;
            return true;
        }

        public static void DeactivateServiceMode() => ServiceModeEnabled = false;

        /// <summary>
        /// Tries the clipboard's text as a service code.
        /// </summary>
        public static bool TryActivateFromClipboard() => Clipboard.ContainsText() && ActivateServiceMode(Clipboard.GetText());
    }
}
