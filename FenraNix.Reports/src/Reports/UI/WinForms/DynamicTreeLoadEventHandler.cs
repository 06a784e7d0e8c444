namespace FenraNix.Reports.UI.WinForms
{
    /// <summary>
    /// Handles a request of a <see cref="DynamicTreeControl"/> for the child nodes of a node.
    /// </summary>
    public delegate void DynamicTreeLoadEventHandler(object sender, DynamicTreeLoadEventArgs e);
}
