using System;
using System.Diagnostics;
using Microsoft.Win32;
using Foundation.Logging;
using System.Windows;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui;

/// <summary>
/// System-level readiness checks for the Cloud Mount before a pane swaps to
/// the Cloud Drive.
///
/// Detection: the Dokan 2 kernel driver registers itself under
/// <c>HKLM\SYSTEM\CurrentControlSet\Services\dokan2</c>
/// when installed. Checking that key is sufficient.
/// </summary>
internal static class DriveReadiness
{
    /// <summary>Registry key of the Dokan 2 driver service.</summary>
    private const string Dokan2ServiceKey =
        @"SYSTEM\CurrentControlSet\Services\dokan2";

    public static bool IsDokanDriverInstalled()
    {
        try
        {
            // If the key is missing, OpenSubKey returns null, meaning the driver is not installed.
            // Access errors also count as not installed.
            using var key = Registry.LocalMachine.OpenSubKey(Dokan2ServiceKey);
            return key != null;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true when the app may proceed with Cloud Mount mount operations.
    /// <para>
    /// On an unsupported architecture, shows an informational message and
    /// returns false. When Dokan is missing, shows a message with Yes/No: Yes
    /// opens the Dokan release page in the default browser; either way false
    /// is returned. Callers should silently no-op when false is returned.
    /// </para>
    /// </summary>
    public static bool EnsureCloudMountAvailable(Window? owner)
    {
        // The architecture check comes first, because installing the driver would not help on an
        // unsupported platform.
        if (!PackagedApp.IsCloudMountArchitectureSupported())
        {
            ShowMessage(
                owner,
                LocalizationManager.Instance["Msg_CloudMount_NoArch_Body"],
                LocalizationManager.Instance["Msg_CloudMount_Unavailable_Title"],
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return false;
        }

        if (!IsDokanDriverInstalled())
        {
            var answer = ShowMessage(
                owner,
                LocalizationManager.Instance["Msg_CloudMount_NoDriver_Body"],
                LocalizationManager.Instance["Msg_CloudMount_Unavailable_Title"],
                MessageBoxButton.YesNo,
                MessageBoxImage.Information,
                MessageBoxResult.Yes);
            // Opening the page does not mean the driver is ready. The caller has to try again
            // after installing it.
            if (answer == MessageBoxResult.Yes)
                OpenDokanDownloadPage();
            return false;
        }
        return true;
    }

    private static MessageBoxResult ShowMessage(Window? owner, string text, string caption,
        MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None)
        => owner != null
            ? MessageBox.Show(owner, text, caption, button, icon, defaultResult)
            : MessageBox.Show(text, caption, button, icon, defaultResult);

    /// <summary>
    /// Opens the Dokan GitHub releases page.
    /// Failures (e.g. no browser registered for https) are logged and
    /// swallowed — the user can navigate manually.
    /// </summary>
    private static void OpenDokanDownloadPage()
    {
        const string url = "https://github.com/dokan-dev/dokany/releases/latest";
        try
        {
            // UseShellExecute is needed to open a URL in the default browser on .NET.
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true,
            });
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning($"[DriveReadiness] Opening Dokan download page failed: {ex.Message}");
        }
    }
}
