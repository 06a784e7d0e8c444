/*
 * _TX returns its input text unchanged and does no translation.
 */
namespace Plugins.Globalization
{
    public static class AllarenCultureExtensions
    {
        public static string _TX(string text)
        {
            return text;
        }
    }
}
