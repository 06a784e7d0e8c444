using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;

namespace Zalledor.Services.Diagnostics.Commands
{
    /// <summary>
    /// Who may run a terminal command.
    /// </summary>
    public enum DiagnosticCommandLevel
    {
        User,
        Technician,
        Developer
    }

    /// <summary>
    /// A terminal command ("name method"): its public methods are its subcommands, and what they
    /// return is printed.
    /// </summary>
    public abstract class DiagnosticCommand
    {
        /// <summary>
        /// Runs the subcommand of that name (any case) with the given arguments.
        /// </summary>
        public object Run(string method, params string[] args)
        {
            var m = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.DeclaringType != typeof(DiagnosticCommand) && x.DeclaringType != typeof(object)
                    && string.Equals(x.Name, method, StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == args.Length)
                ?? throw new ArgumentException($"Unknown command \"{method}\".", nameof(method));
            return m.Invoke(this, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray());
        }
    }

    public interface IDiagnosticCommandMetadata
    {
        string Name { get; }
        DiagnosticCommandLevel Level { get; }
    }

    /// <summary>
    /// Exports a terminal command under its name.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DiagnosticCommandExportAttribute : ExportAttribute, IDiagnosticCommandMetadata
    {
        public string Name { get; }
        public DiagnosticCommandLevel Level { get; }

        public DiagnosticCommandExportAttribute(string name, DiagnosticCommandLevel level)
            : base(typeof(DiagnosticCommand))
        {
            Name = name;
            Level = level;
        }
    }
}
