namespace FenraNix.UI.Controls.Panels
{
    /// <summary>
    /// One panel of a split container, or none.
    /// </summary>
    public enum SplitPanelIdentity
    {
        None,
        Panel1,
        Panel2
    }
}
