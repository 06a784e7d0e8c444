using System.Collections.ObjectModel;

namespace Zalledor.Collections
{
    /// <summary>
    /// Log lines shown in a window; CountWithHistory counts every line ever added, also those
    /// cleared since.
    /// </summary>
    public class LogCollection : ObservableCollection<string>
    {
        public int CountWithHistory { get; private set; }

        protected override void InsertItem(int index, string item)
        {
            base.InsertItem(index, item);
            CountWithHistory++;
        }
    }
}
