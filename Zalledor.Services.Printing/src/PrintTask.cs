using System.Collections.Generic;

namespace Zalledor.Services.Printing
{
    /// <summary>
    /// A source to print, with the tasks printed after it as its attachments.
    /// </summary>
    public sealed class PrintTask
    {
        public PrintSource Source { get; }
        public IList<PrintTask> Attachments { get; } = new List<PrintTask>();

        public PrintTask(PrintSource source)
        {
            Source = source;
        }
    }
}
