using Zalledor.App.Commands;
using System.Collections.ObjectModel;

namespace Zalledor.App.Windows.Native
{
    /// <summary>
    /// Observable list of AllarenAppCommand, so bound UI sees additions and removals.
    /// </summary>
    public class NativeWindowCommandCollection : ObservableCollection<AllarenAppCommand>
    {
    }
}
