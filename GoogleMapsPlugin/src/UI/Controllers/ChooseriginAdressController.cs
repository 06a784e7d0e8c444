/*
 * Drives the start-address prompt. Its only footer command, bound to Enter, saves the typed
 * address for next time and then opens the route map built from it.
 */
using Zalledor.UI;
using Zalledor.UI.Controllers;
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.Logic;
using GoogleMapsPlugin.UI.ViewModels;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace GoogleMapsPlugin.UI.Controllers
{
    public class ChooseriginAdressController : AllarenController<ChooseOriginAdressVM>
    {
        /// <summary>
        /// The standard OK, Apply and Cancel buttons are hidden, so the Wyznacz command is the only
        /// way to go on.
        /// </summary>
        protected override bool HasApplyButton => false;
        protected override bool HasCancelButton => false;
        protected override bool HasOkButton => false;


        [UICommand(UICommandSection.Footer, UICommandBehavior.Default, UIKey.None, 23,
           Shortcut = UIKey.Enter)]
        [DisplayName("Wyznacz")]
        public void ShowMap(ChooseOriginAdressVM model)
        {
            // The address is saved before the URL is built, so it is kept even if building the
            // route then throws.
            PluginSettings.OriginAdress = model.OriginAdress;
            MapsURL url = new MapsURL(model.ObjectIds, model.ObjectType, model.OriginAdress);
            MapVM dialogModel = new MapVM(url, eMapType.Direction);
            var frame = AllarenUIManager.CreateDynamicWindow(dialogModel);
            frame.ShowDialog();
        }
    }
}
