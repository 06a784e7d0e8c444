namespace Zalledor.UI
{
    /// <summary>
    /// Resolves the descriptors of the app's view models for the platform.
    /// </summary>
    public class AllarenViewModelDescriptorResolver
    {
    }
}
