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
    internal class ModuleWindowProdukcjaKalendarze : IAllarenAppModuleWindowDefinition
    {
        public Guid Id { get { return new Guid(0x2b4a2c5d, 0x99b1, 0x4afc, 0xba, 0xc8, 0x1c, 0xf2, 0x87, 0x7e, 0xcc, 0x90); } }
        public string Caption { get { return Names.ModuleWindowProdukcjaKalendarze_Caption_Produkcja_Kalendarze_dostepnosci; } }
    }
}
