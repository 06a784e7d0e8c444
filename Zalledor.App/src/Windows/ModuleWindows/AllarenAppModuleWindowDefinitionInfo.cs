/*
 * Pairs a module window definition with the address of its export. Both constructor arguments must
 * be non-null, and nothing in the class changes them after construction.
 */
using System;

namespace Zalledor.App.Windows.ModuleWindows
{
    public class AllarenAppModuleWindowDefinitionInfo
    {
        public IAllarenAppModuleWindowDefinition Definition { get; private set; }
        public Uri Address { get; private set; }

        public AllarenAppModuleWindowDefinitionInfo(IAllarenAppModuleWindowDefinition definition, Uri address)
        {
            AllarenGuard.ArgumentNotNull(definition, nameof(definition));
            AllarenGuard.ArgumentNotNull(address, nameof(address));

            Definition = definition;
            Address = address;
        }
    }
}
