namespace ELMEVEX.IO
{
    /// <summary>
    /// A place a window or desktop state is read from and written to.
    /// </summary>
    public interface IStateStore : IStateReader, IStateWriter
    {
    }
}
