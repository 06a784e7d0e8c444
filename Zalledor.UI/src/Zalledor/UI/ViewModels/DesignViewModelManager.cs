using FenraNix.UI.Design;

namespace Zalledor.UI.ViewModels
{
    /// <summary>
    /// Stand-in for the view-model designer's scheme store: the designer is not part of this
    /// program, so no scheme exists and a page built on one is reported as not found.
    /// </summary>
    public static class DesignViewModelManager
    {
        public static SchemeVersion GetLatestSchemeVersion(int schemeId) => null;

        public static DesignViewModel CreateViewModel(object definition) => new DesignViewModel();

        public static void ShowDesignerUsingJson() => NotAvailable.Show("View Model Designer");

        public class SchemeVersion
        {
            public object Definition { get; set; }
        }
    }
}
