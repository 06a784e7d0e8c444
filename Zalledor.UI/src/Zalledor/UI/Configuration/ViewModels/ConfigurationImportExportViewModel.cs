/*
 * Backs one window for either exporting or importing configuration, chosen by the flag passed in;
 * CanExport and CanImport hide whichever command does not fit that mode. Each row writes its
 * Selected flag straight back to its ConfigurationItem in the context, so the choices in the list
 * are what AllarenConfigurationManager reads when it exports to the zip or imports into the
 * database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.Data.Configuration;

namespace Zalledor.UI.Configuration.ViewModels
{
    /// <summary>
    /// The configuration window of an export or an import: the settings with a choice for each;
    /// Export writes the chosen ones to a .zip file, Import stores them in the database.
    /// </summary>
    public class ConfigurationImportExportViewModel : IDisposable
    {
        private ConfigurationContext m_context;

        public bool IsExport { get; }

        [UIList(ViewType = UIListViewType.Detail, ShowMenu = false, ShowFind = true)]
        public IList<ConfigurationItemRow> Items { get; }

        public ConfigurationImportExportViewModel(bool export, ConfigurationContext context)
        {
            IsExport = export;
            m_context = context;
            Items = context.Items.Select(x => new ConfigurationItemRow(x)).ToList();
        }

        [UICommand(UICommandSection.Right)]
        public IUICommandResult Export()
        {
            string fileName = "configuration.zip";
            // The proposed name goes in by ref and is replaced by the path the user picks;
            // cancelling the picker ends the command before any file is written.
            if (!AllarenUIFileManager.SelectNewFile(ref fileName, "*.zip|*.zip"))
                return UICommand.OperationCancelled();

            // File.Create overwrites an existing file, and the using block closes the stream
            // before the window is told OK.
            using (var stream = File.Create(fileName))
                AllarenConfigurationManager.Export(m_context, stream);
            return UICommand.RequestOk();
        }
        public IUICommandStatus CanExport() => IsExport ? UICommandStatus.Available : UICommandStatus.UnavailableHidden;

        [UICommand(UICommandSection.Right)]
        public IUICommandResult Import()
        {
            AllarenConfigurationManager.Import(m_context);
            return UICommand.RequestOk();
        }
        public IUICommandStatus CanImport() => IsExport ? UICommandStatus.UnavailableHidden : UICommandStatus.Available;

        public void Dispose() => m_context = null;

        public override string ToString() => IsExport ? "Configuration export" : "Configuration import";
    }

    /// <summary>
    /// One setting in the configuration window; only Selected can change.
    /// </summary>
    public class ConfigurationItemRow
    {
        private readonly ConfigurationItem m_item;

        [UIListColumn(Order = 0)]
        public bool Selected { get => m_item.Selected; set => m_item.Selected = value; }
        [UIListColumn(Order = 1)]
        public string Owner => m_item.Location.OwnerType + (string.IsNullOrEmpty(m_item.Location.OwnerId) ? string.Empty : " " + m_item.Location.OwnerId);
        [UIListColumn(Order = 2)]
        public string Context => m_item.Location.Context;
        [UIListColumn(Order = 3)]
        public string Name => m_item.Location.Name;

        public ConfigurationItemRow(ConfigurationItem item)
        {
            m_item = item;
        }
    }
}
