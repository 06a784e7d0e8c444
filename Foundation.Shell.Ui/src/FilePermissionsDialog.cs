using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Shell.Ui;

/// <summary>Read-only view of a file's or folder's owner and access rules (NTFS ACL).</summary>
public sealed class FilePermissionsDialog : Window
{
    private sealed class RuleRow
    {
        public string Identity { get; init; } = string.Empty;
        public string Access { get; init; } = string.Empty;
        public string Rights { get; init; } = string.Empty;
        public string Inherited { get; init; } = string.Empty;
    }

    public FilePermissionsDialog(string path)
    {
        Title = "Permissions — " + Path.GetFileName(path.TrimEnd('\\', '/'));
        Width = 640;
        Height = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var owner = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };
        var grid = new GridView();
        grid.Columns.Add(new GridViewColumn { Header = "Identity", Width = 220, DisplayMemberBinding = new System.Windows.Data.Binding(nameof(RuleRow.Identity)) });
        grid.Columns.Add(new GridViewColumn { Header = "Type", Width = 60, DisplayMemberBinding = new System.Windows.Data.Binding(nameof(RuleRow.Access)) });
        grid.Columns.Add(new GridViewColumn { Header = "Rights", Width = 240, DisplayMemberBinding = new System.Windows.Data.Binding(nameof(RuleRow.Rights)) });
        grid.Columns.Add(new GridViewColumn { Header = "Inherited", Width = 70, DisplayMemberBinding = new System.Windows.Data.Binding(nameof(RuleRow.Inherited)) });
        var list = new ListView { View = grid };

        try
        {
            if (!OperatingSystem.IsWindows()) throw new PlatformNotSupportedException("Access control lists are read on Windows only.");
            FileSystemSecurity security = Directory.Exists(path)
                ? new DirectoryInfo(path).GetAccessControl()
                : new FileInfo(path).GetAccessControl();
            owner.Text = "Owner: " + (security.GetOwner(typeof(NTAccount))?.Value ?? "(unknown)");
            var rows = new List<RuleRow>();
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount)))
            {
                rows.Add(new RuleRow
                {
                    Identity = rule.IdentityReference.Value,
                    Access = rule.AccessControlType.ToString(),
                    Rights = rule.FileSystemRights.ToString(),
                    Inherited = rule.IsInherited ? "Yes" : "No",
                });
            }
            list.ItemsSource = rows;
        }
        catch (Exception ex)
        {
            owner.Text = "Could not read permissions: " + ex.Message;
        }

        var panel = new DockPanel { Margin = new Thickness(12) };
        DockPanel.SetDock(owner, Dock.Top);
        panel.Children.Add(owner);
        panel.Children.Add(list);
        Content = panel;
    }
}
