using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using Zalledor.UI.Diagnostics;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Help menu's jobs that leave a result outside the UI.
    /// </summary>
    public class HelpTests
    {
        [Fact]
        public void DumpSessionData_PacksTheCurrentSessionIntoAZipFile()
        {
            AllarenSessionManager.CreateSessionFile();
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            try
            {
                var sessions = new SessionListViewModel();

                Assert.True(sessions.SelectedSession.IsCurrent);
                sessions.SelectedSession.CreateDumpFile(file);

                using (var zip = ZipFile.OpenRead(file))
                    Assert.Contains(zip.Entries, x => x.FullName == "session.txt");
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
