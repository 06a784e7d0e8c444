namespace FenraNix.UI.Design
{
    /// <summary>
    /// Model of a designed (scheme-based) page; commands of the page refresh it.
    /// </summary>
    public class DesignViewModel
    {
        public virtual void Refresh()
        {
        }
    }
}
