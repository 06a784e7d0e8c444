/*
 * Exports reader commands under the contract type AllarenReaderAppCommandBase. The contract name
 * is the default one, a usage's enum name, or a string that is passed in.
 */
using System;
using System.ComponentModel.Composition;
using Zalledor.App.Commands;

namespace Zalledor.App.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenReaderAppCommandExportAttribute : ExportAttribute
    {
        public AllarenReaderAppCommandExportAttribute() : base(null, typeof(AllarenReaderAppCommandBase)) { }
        public AllarenReaderAppCommandExportAttribute(AllarenReaderAppCommandUsage usage) : base(usage.ToString(), typeof(AllarenReaderAppCommandBase)) { }
        public AllarenReaderAppCommandExportAttribute(string contractName) : base(contractName, typeof(AllarenReaderAppCommandBase)) { }
    }

    /// <summary>
    /// These are plain numbered values, not flags. Only the member name reaches the contract,
    /// through ToString.
    /// </summary>
    public enum AllarenReaderAppCommandUsage
    {
        BigSimulation = 0b_0001,
        Towar = 0b_0010,
        MRP = 0b_0011,
        Magazyn = 0b_0100,
        Custom = 0b_0101,
    }
}
