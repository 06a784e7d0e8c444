namespace FenraNix.UI.Design.Views
{
    /// <summary>
    /// A view the view engine builds. The view engine fills it in.
    /// </summary>
    public class UIView
    {
    }

    public class UIViewModelResolverSettings
    {
    }

    /// <summary>
    /// Builds one view on a platform. The view engine fills it in.
    /// </summary>
    public class UIViewBuilder
    {
        public UIView View { get; }
        public UIPlatform Platform { get; }
        public UIViewModelResolverSettings Settings { get; }

        public UIViewBuilder(UIView view, UIPlatform platform, UIViewModelResolverSettings settings)
        {
            View = view;
            Platform = platform;
            Settings = settings;
        }
    }
}
