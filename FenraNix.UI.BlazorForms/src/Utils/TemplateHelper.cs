namespace FenraNix.UI.BlazorForms.Utils
{
    /// <summary>
    /// Prepares render templates: each template renders a div with the class
    /// "fnx-{Type}[-{Name}]" (dots in the name become dashes), which the stylesheet styles.
    /// </summary>
    public static class TemplateHelper
    {
        /// <summary>
        /// When set, templates are prepared again on every render.
        /// </summary>
        public static bool LivePreview { get; set; }

        internal static void Prepare(RenderTemplate template)
        {
            var name = "fnx-" + template.Type.Name + (template.Name == null ? "" : "-" + template.Name.Replace('.', '-'));
            template.RootName = template.DefaultRootName;
            template.RootAttributes = new BlazorWebControlAttributes { Class = name };
            template.RendererOpen = null;
            template.RendererClose = null;
        }
    }
}
