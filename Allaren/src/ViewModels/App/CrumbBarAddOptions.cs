/*
 * Two flags, both false by default, for skipping session agreement or employee context.
 */
namespace Allaren.ViewModels.App
{
    public class CrumbBarAddOptions
    {
        public bool SkipSessionAgreementContext { get; set; } = false;
        public bool SkipSessionEmployeeContext { get; set; } = false;
    }

}
