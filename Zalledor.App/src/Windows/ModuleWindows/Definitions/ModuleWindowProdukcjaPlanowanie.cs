/*
 * Module window definition exported under the IAllarenAppModuleWindowDefinition contract that
 * AllarenAppWindowManager searches by Id; the getter builds a new Guid on each call, always with
 * the same value.
 */
using Zalledor.App.Core.Resources;
using Zalledor.App.Windows.ModuleWindows;
using System;
using System.ComponentModel.Composition;

namespace Zalledor.App.Windows.ModuleWindows.Definitions
{
    [Export(typeof(IAllarenAppModuleWindowDefinition))]
    internal class ModuleWindowProdukcjaPlanowanie : IAllarenAppModuleWindowDefinition
    {
        public Guid Id { get { return new Guid(0x29814709, 0x1d52, 0x45c8, 0xab, 0xc2, 0x5d, 0xc3, 0x64, 0x58, 0xc0, 0xfc); } }
        public string Caption { get { return Names.ModuleWindowProdukcjaPlanowanie_Caption_Produkcja_Planowanie_KKW; } }
    }
}
