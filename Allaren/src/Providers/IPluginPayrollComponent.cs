using System;
using System.ComponentModel.Composition;

namespace Allaren.Providers
{
    /// <summary>A payroll component whose value a plug-in calculates.</summary>
    public interface IPluginPayrollComponent
    {
    }

    /// <summary>Exports a plug-in payroll component under the name the component picker shows.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PayrollComponentExportAttribute : ExportAttribute
    {
        public PayrollComponentExportAttribute(string name)
            : base(typeof(IPluginPayrollComponent))
        {
            Name = name;
        }

        public string Name { get; }
    }
}
