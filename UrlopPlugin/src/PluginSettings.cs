using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.UI.Annotations;
using Zalledor.Data.DB;
using Zalledor.Data.Settings;
using Zalledor.Settings;
using UrlopPlugin.Repositories;
using UrlopPlugin.Settings;

namespace UrlopPlugin
{
    /// <summary>
    /// Global settings of the plug-in (the procedures of vacation requests and of their
    /// cancellations), stored under its name and edited in a dynamic window.
    /// </summary>
    [UIController(typeof(SettingsController))]
    public class PluginSettings
    {
        private static readonly SettingModelCache<PluginSettings> _settings
            = new SettingModelCache<PluginSettings>("UrlopPlugin", SettingOwnerType.Global);

        /// <summary>
        /// The stored settings, or the defaults (no procedure) while none are stored.
        /// </summary>
        public static PluginSettings Settings
        {
            get => _settings.Model ?? new PluginSettings();
            set => _settings.Model = value;
        }

        [DisplayName("Procedura wniosku urlopowego")]
        [UIDictionary(nameof(Procedures), ValueMember = nameof(DictModel.ID), DisplayMember = nameof(DictModel.Value), AllowNull = true)]
        [UILayout(1)]
        public int? VacationProcedureId { get; set; }

        [DisplayName("Procedura wycofania urlopu")]
        [UIDictionary(nameof(Procedures), ValueMember = nameof(DictModel.ID), DisplayMember = nameof(DictModel.Value), AllowNull = true)]
        [UILayout(2)]
        public int? VacationCancellationProcedureId { get; set; }

        [IgnoreDataMember]
        [Browsable(false)]
        public IList<DictModel> Procedures => _procedures ?? (_procedures = DbManager.Execute<DictModel>("SELECT pr_id AS ID, pr_nazwa AS Value FROM tb_procedury ORDER BY pr_nazwa").ToList());
        private IList<DictModel> _procedures;

        public override string ToString() => "Ustawienia procedur";
    }
}
