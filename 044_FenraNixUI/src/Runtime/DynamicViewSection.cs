namespace FenraNix.UI.Runtime
{
    /// <summary>
    /// A view with its controller inside a window, made by the platform
    /// (UIPlatform.CreateDynamicViewSection). The view engine fills it in.
    /// </summary>
    public class DynamicViewSection
    {
    }

    /// <summary>
    /// Runs the dynamic view sections of one window. The view engine fills it in.
    /// </summary>
    public class DynamicViewManager
    {
    }
}
