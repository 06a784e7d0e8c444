/*
 * Holds the persisted plugin options, which PluginSettings stores as JSON. GetOriginAdress makes
 * route commands ask for a start address first, and a DirectionType of Powrotna makes MapVM use
 * the round-route URL.
 */
using GoogleMapsPlugin.Enum;
using GoogleMapsPlugin.UI.Controllers;
using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace GoogleMapsPlugin.UI.ViewModels
{
    [UIController(typeof(SettingsVMController))]
    [UIWindowLayout(Width = 400, Height = 200, MinWidth = 400, MinHeight = 200)]
    public class SettingsVM
    {
        [UILayout(0, 0)]
        [DisplayName("Podaj adres startowy")]
        public bool GetOriginAdress { get; set; }
        [UILayout(0, 0)]
        [DisplayName("Typ trasy")]
        public eDirectionType DirectionType { get; set; } = eDirectionType.Zwykła;
        public override string ToString() => "Google Maps - ustawienia";
    }
}
