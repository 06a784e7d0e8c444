namespace Zalledor.Searching
{
    /// <summary>
    /// A search group that may be switched off (Available) and is placed by Priority, lowest
    /// first; plain groups come after all of these.
    /// </summary>
    public interface IAllarenSearchGroup : ISearchGroup
    {
        bool Available { get; }
        float Priority { get; }
    }
}
