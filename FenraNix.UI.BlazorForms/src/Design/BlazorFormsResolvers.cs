using FenraNix.UI.Design;

namespace FenraNix.UI.BlazorForms.Design
{
    /// <summary>
    /// Builds the controls of a view for the browser; children go into their container through
    /// the container itself.
    /// </summary>
    internal class BlazorFormsViewResolver : UIViewResolver
    {
    }

    internal class BlazorFormsViewModelResolver : UIViewModelResolver
    {
    }

    internal class BlazorFormsModelResolver : UIModelResolver
    {
        public BlazorFormsModelResolver(UIPlatform platform)
            : base(platform)
        {
        }
    }
}
