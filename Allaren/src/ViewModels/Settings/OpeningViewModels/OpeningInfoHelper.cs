/*
 * Holds fixed Polish labels for summed vacation, sick-pay and benefit components, monthly worked
 * hours, employer-funded sick days and night hours. They are kept as constants so every use shares
 * identical text.
 */
namespace Allaren.ViewModels.Settings.OpeningViewModels
{
    public static class OpeningInfoHelper
    {
        public const string SumVariableComponent = "Suma zmiennych składników do urlopu";
        public const string SumSickComponent     = "Suma skł. do obliczenia wynagr. chorob.";
        public const string SumBenefitComponent  = "Suma zasiłków";
        public const string WorkedHours          = "Ilość godzin przepracowanych w miesiącu (z nadgodzinami i urlopem wypoczynkowym)";
        public const string SickDays             = "Ilość dni chorobowego (finansowane ze środków pracodawcy)";
        public const string NightHours           = "Ilość godzin nocnych";
    }
}
