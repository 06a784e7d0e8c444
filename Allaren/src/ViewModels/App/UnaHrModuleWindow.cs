using System;
using System.ComponentModel.Composition;
using ELMEVEX.App.Windows;
using Zalledor.App.Windows;
using Zalledor.App.Windows.ModuleWindows;

namespace Allaren.ViewModels.App
{
    /// <summary>
    /// The HR module's window in the app: a module window (the app lists it and opens it with
    /// AllarenAppWindowManager.ShowModuleWindow) whose screen is the module menu.
    /// </summary>
    [Export(typeof(IAllarenAppModuleWindowDefinition))]
    internal class UnaHrModuleWindowDefinition : IAllarenAppModuleWindowDefinition
    {
        public const string WindowId = "6c0b1d5e-3f2a-4b8e-9d71-2a4e5f8c9b10";

        public Guid Id => new Guid(WindowId);
        public string Caption => "Kadry i płace";
    }

    /// <summary>The module menu, the screen of the module window (exported under the window's id).</summary>
    [Export(UnaHrModuleWindowDefinition.WindowId, typeof(IAppWindowDefinition))]
    internal class DebugMenuWindowDefinition : AllarenAppWindowDefinitionBase
    {
        public override AppWindowType WindowType => AppWindowType.Document;
        public override Guid GroupId => Guid.Empty;
        public override string Caption => "UnaHr menu";

        public override object CreateObjectContent(AllarenAppWindowCreateArguments arguments) => new DebugMenuViewModel();
    }
}
