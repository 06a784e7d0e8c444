/*
 * Defines a module window's id and caption. It also keeps fixed module window ids as string
 * constants, which, unlike Guid values, can be passed as attribute arguments.
 */
using System;

namespace Zalledor.App.Windows.ModuleWindows
{
    public interface IAllarenAppModuleWindowDefinition
    {
        Guid Id { get; }
        string Caption { get; }
    }

    public static class AllarenAppModuleWindowIds
    {
        public const string ProdukcjaPlanowanie = "29814709-1d52-45c8-abc2-5dc36458c0fc";
        public const string ProdukcjaKalendarze = "2b4a2c5d-99b1-4afc-bac8-1cf2877ecc90";
    }
}
