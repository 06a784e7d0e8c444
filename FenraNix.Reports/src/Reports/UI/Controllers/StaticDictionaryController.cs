/*
 * Exports the static dictionary given to the constructor to a .model file the user picks, with a
 * suggested name based on the dictionary's name.
 */
using System.IO;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.Controllers
{
    class StaticDictionaryController : BaseController
    {
        public StaticDictionaryModel Model { get; }

        public StaticDictionaryController(StaticDictionaryModel model)
        {
            Model = model;
        }

        [UIGroup(nameof(Dictionaries))]
        [UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.ArrowUp))]
        [UICommand(18)]
        public async System.Threading.Tasks.Task ExportDictionaryToFile()
        {
            var file = await UIManager.SelectNewFileAsync("*.model|*.model", PathHelper.CorrectFileName(Model.Name) + ".model");
            // An empty or null path means no file was chosen, so nothing is written.
            if (string.IsNullOrEmpty(file))
                return;

            System.IO.File.WriteAllText(file, ReportModelManager.SaveDictionaryToString(Model, true));
        }
    }
}
