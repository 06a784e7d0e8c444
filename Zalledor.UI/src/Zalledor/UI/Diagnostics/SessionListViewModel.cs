using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.Diagnostics
{
    /// <summary>
    /// The program's sessions on this computer (the session folders beside the current one),
    /// newest first; the chosen one is packed into a zip file (its dump) to send with a report.
    /// </summary>
    public class SessionListViewModel
    {
        [UIList(UIListViewType.Details, ReadOnly = true, Editable = false, ShowMenu = false, FocusedRowProperty = nameof(SelectedSession))]
        public IList<SessionItem> Sessions { get; }

        [Browsable(false)]
        public SessionItem SelectedSession { get; set; }

        public SessionListViewModel()
        {
            var current = new DirectoryInfo(ApplicationInfo.Folders.SessionDirectory);
            Sessions = current.Parent != null && current.Parent.Exists
                ? current.Parent.GetDirectories().OrderByDescending(x => x.CreationTime).Select(x => new SessionItem(x, string.Equals(x.FullName, current.FullName, StringComparison.OrdinalIgnoreCase))).ToList()
                : new List<SessionItem>();
            SelectedSession = Sessions.FirstOrDefault(x => x.IsCurrent) ?? Sessions.FirstOrDefault();
        }

        [DisplayName("Zapisz dane sesji")]
        [UICommand]
        public void Dump()
        {
            if (SelectedSession == null)
                return;

            var fileName = SelectedSession.Name + ".zip";
            if (AllarenUIFileManager.SelectNewFile(ref fileName, "(*.zip)|*.zip"))
                SelectedSession.CreateDumpFile(fileName);
        }

        public override string ToString() => "Sesje";
    }

    public class SessionItem
    {
        private readonly DirectoryInfo _directory;

        [UIListColumn(Order = 0)]
        [DisplayName("Sesja")]
        public string Name => _directory.Name;
        [UIListColumn(Order = 1)]
        [DisplayName("Utworzona")]
        public DateTime Created => _directory.CreationTime;
        [UIListColumn(Order = 2)]
        [DisplayName("Bieżąca")]
        public bool IsCurrent { get; }

        public SessionItem(DirectoryInfo directory, bool isCurrent)
        {
            _directory = directory;
            IsCurrent = isCurrent;
        }

        /// <summary>
        /// Packs the session folder into the zip file (replacing it); the current session's
        /// writers start new files first.
        /// </summary>
        public void CreateDumpFile(string fileName)
        {
            if (IsCurrent)
            {
                AllarenSessionManager.GetCurrentSession().CreateDumpFile(fileName);
                return;
            }

            if (File.Exists(fileName))
                File.Delete(fileName);
            ZipFile.CreateFromDirectory(_directory.FullName, fileName);
        }
    }
}
