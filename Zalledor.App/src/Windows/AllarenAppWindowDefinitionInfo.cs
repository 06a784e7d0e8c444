/*
 * Immutable record linking a window definition with its address and the module window it belongs
 * to. Definition and address are required.
 */
using System;
using ELMEVEX.App.Windows;
using Zalledor.App.Windows.ModuleWindows;

namespace Zalledor.App.Windows
{
    public class AllarenAppWindowDefinitionInfo
    {
        public AllarenAppModuleWindowDefinitionInfo ParentModuleWindow { get; private set; }
        public IAppWindowDefinition Definition { get; private set; }
        public Uri Address { get; private set; }

        public AllarenAppWindowDefinitionInfo(AllarenAppModuleWindowDefinitionInfo parentModuleWindow, IAppWindowDefinition definition, Uri address)
        {
            AllarenGuard.ArgumentNotNull(definition, nameof(definition));
            AllarenGuard.ArgumentNotNull(address, nameof(address));

            // The parent is not checked for null, so it may stay null.
            ParentModuleWindow = parentModuleWindow;
            Definition = definition;
            Address = address;
        }
    }
}
