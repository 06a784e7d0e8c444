namespace FenraNix.ComponentModel
{
    /// <summary>
    /// An annotated object whose state is recomputed when it is refreshed.
    /// </summary>
    public interface IAdnotationRefreshable
    {
        void Refresh();
    }
}
