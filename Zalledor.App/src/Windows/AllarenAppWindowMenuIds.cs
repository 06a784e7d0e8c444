/*
 * Named menu identifiers, kept as string constants so they can be used wherever a compile-time
 * value is required.
 */
namespace Zalledor.App.Windows
{
    public static class AllarenAppWindowMenuIds
    {
        public const string Glowne = "";
        public const string Analizy = "MenuAnalizy";
    }
}
