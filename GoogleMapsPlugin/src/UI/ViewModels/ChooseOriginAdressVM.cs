/*
 * The model of the small prompt that asks for a route's start address, prefilled with the last
 * address the user saved. It carries the object IDs and the address type through to its controller
 * unchanged.
 */
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.UI.Controllers;
using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace GoogleMapsPlugin.UI.ViewModels
{
    [UIController(typeof(ChooseriginAdressController))]
    [UIWindowLayout(Width = 300, Height = 100, MinWidth = 300, MinHeight = 100)]
    public class ChooseOriginAdressVM
    {
        ///주소
        [DisplayName("Adres początkowy")]
        [UILayout(0, 0)]
        public string OriginAdress { get; set; }
        /// <summary>
        /// Set only by the constructor, so the dialog edits just the address.
        /// </summary>
        public List<int> ObjectIds { get; private set; }
        public eAdressType ObjectType { get; private set; }

        public ChooseOriginAdressVM(List<int> objectIds, eAdressType objectType)
        {
            ObjectIds = objectIds;
            ObjectType = objectType;
            // Prefilled from the per-user setting, which is null when nothing has been saved yet.
            OriginAdress = PluginSettings.OriginAdress;
        }
        public override string ToString() => "Wyznaczanie trasy";

    }
}
