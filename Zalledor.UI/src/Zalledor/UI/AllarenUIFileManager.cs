using FenraNix.UI;

namespace Zalledor.UI
{
    /// <summary>
    /// File pickers of the program, on the platform's file dialogs. Filters may be written the
    /// old core's way, ended by "||".
    /// </summary>
    public static class AllarenUIFileManager
    {
        public static bool SelectFile(ref string fileName, string filter, string title = null)
        {
            var selected = AllarenUIManager.Wait(UIManager.SelectFileAsync(ToFilter(filter), fileName, title));
            if (selected == null)
                return false;

            fileName = selected;
            return true;
        }
        public static bool SelectNewFile(ref string fileName, string filter, string title = null)
        {
            var selected = AllarenUIManager.Wait(UIManager.SelectNewFileAsync(ToFilter(filter), fileName, title));
            if (selected == null)
                return false;

            fileName = selected;
            return true;
        }

        private static string ToFilter(string filter) => filter?.EndsWith("||") == true ? filter.Substring(0, filter.Length - 2) : filter;
    }
}
