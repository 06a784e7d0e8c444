namespace FenraNix.Reports.UI.Designer.ViewModels
{
    /// <summary>
    /// The kind of a saved component template.
    /// </summary>
    internal enum ComponentTemplateType
    {
        Pivot,
        Chart
    }
}
