namespace FenraNix.UI.Design
{
    /// <summary>
    /// Turns visual models into controls through the platform's control factory. The view
    /// engine fills it in.
    /// </summary>
    public class UIViewResolver
    {
    }

    /// <summary>
    /// Finds the view model of a model. The view engine fills it in.
    /// </summary>
    public class UIViewModelResolver
    {
    }

    /// <summary>
    /// Reads a model's UI description for the platform. The view engine fills it in.
    /// </summary>
    public class UIModelResolver
    {
        public UIPlatform Platform { get; }

        public UIModelResolver(UIPlatform platform)
        {
            Platform = platform;
        }
    }
}
