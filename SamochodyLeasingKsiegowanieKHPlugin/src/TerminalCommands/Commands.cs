/*
 * Technician-level diagnostic command "p-leassamos" whose Migrate action runs the user-field
 * migration and reports the number of goods records updated.
 */
using Zalledor.Services.Diagnostics.Commands;
using SamochodyLeasingKsiegowanieKHPlugin.Helpers;

namespace SamochodyLeasingKsiegowanieKHPlugin.TerminalCommands
{
    public class Commands
    {
        [DiagnosticCommandExport("p-leassamos", DiagnosticCommandLevel.Technician)]
        internal class ScenarioCommands : DiagnosticCommand
        {
            public string Migrate()
            {
                return $"Zaktualizowano: {PluginHelper.MigrateUserFieldsData()} rekordów";
            }
        }
    }
}
