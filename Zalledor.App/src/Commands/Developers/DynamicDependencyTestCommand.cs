/*
 * Declares a command in the developer group, with its status from the base developer check. Its
 * Execute builds a list that pairs the string keys "1" to "4" with display names and the types
 * int, string, DateTime and double.
 */
using Zalledor.App.Attributes;
using System;
using System.Collections.Generic;
using FenraNix.UI;
namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    public class DynamicDependencyTestCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => "Dynamic Dependency";
        public override IUICommandStatus Status => base.GetStatusForAllarenDevelopers();

        public override void Execute()
        {
            // Each tuple pairs a key and a display name with a CLR type.
            var d = new List<(string key, string name, Type type)>();
            // Entries keep insertion order, so key "1" maps to int and key "4" maps to double.
            d.Add(("1", "Integer", typeof(int)));
            d.Add(("2", "String", typeof(string)));
            d.Add(("3", "DateTime", typeof(DateTime)));
            d.Add(("4", "Double", typeof(double)));
        }
    }
}
