/*
 * Keeps the list of import procedure models in a corporate-level setting cache keyed
 * "ImportPlugin" and exposes it as Model. It opens the procedure designer dialog over that list
 * and can fill in missing procedure IDs.
 */
using Zalledor.Data.Settings;
using Zalledor.UI;
using ImportPlugin.Models;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImportPlugin
{
    public static class Settings
    {
        #region Properties

        private static readonly SettingModelCache<List<ProcedureModel>> _settings
            = new SettingModelCache<List<ProcedureModel>>("ImportPlugin", Zalledor.Settings.SettingOwnerType.Corporate);
        public static List<ProcedureModel> Model
        {
            get => _settings.Model;
            set => _settings.Model = value;
        }

        #endregion
        #region Methods

        public static bool? ShowProceduresDesigner()
        {
            var vm = new ProcedureListVM(Model);
            return AllarenUIManager.ShowViewDialog(vm);
        }

        #endregion
        #region Internal methods

        internal static void SetProceduresIdsIfNull()
        {
            // Acts only when the list is non-empty and at least one procedure has no ID; a null
            // list makes both null-conditional checks fail, so the block is skipped.
            if (Model?.Count > 0 && Model?.Any(x => String.IsNullOrEmpty(x.ID)) == true)
            {
                var models = Model;
                foreach (var model in models)
                    if (String.IsNullOrEmpty(model.ID))
                        model.ID = Guid.NewGuid().ToString();
                // Assigns the same list back through the Model setter, so the cache's setter runs
                // after the IDs are filled in.
                Model = models;
            }
        }

        #endregion
    }
}
