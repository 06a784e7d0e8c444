using ReklamacjePlugin.Helpers;
using ReklamacjePlugin.Models;
using ReklamacjePlugin.Settings;
using ReklamacjePlugin.UI.Controllers;
using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Allaren.Localization;

namespace ReklamacjePlugin.UI.VM
{
    /// <summary>
    /// Model ustawiania rozwiązaania dla pozycji reklamacji
    /// </summary>
    [UIController(typeof(SetSolutionController))]
    public class SetSolutionVM: FenraNix.UI.Components.TreeRelationModelBase
    {
        /// <summary>
        /// Element slownika rozwiązań
        /// </summary>
        [DisplayName("Rozwiązanie")]
        [UILayout(14)]
        [UIDictionary("SolutionsList", ValueMember = nameof(DictionaryModel.Id), DisplayMember = nameof(DictionaryModel.Name))]
        public int? Solution { get; set; }

        /// <summary>
        /// Lista elementow slownika rozwiązań
        /// </summary>
        public List<DictionaryModel> SolutionsList { get; } = ComplaintPositionHelper.GetDict(PluginSettings.Settings.IdSlownikRozwiazan);

        /// <summary>
        /// Tytuł okna
        /// </summary>
        public override string ToString() => AllarenLocalizerExtensions._TX("Nadaj rozwiązanie");
    }
}
