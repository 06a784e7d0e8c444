namespace Allaren.Localization
{
    /// <summary>
    /// Texts shown to the user; they are written in Polish, the program's language, and shown as
    /// they are.
    /// </summary>
    internal static class AllarenLocalizerExtensions
    {
        public static string _TX(string text) => text;
    }
}
