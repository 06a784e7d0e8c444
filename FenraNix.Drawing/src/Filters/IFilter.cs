namespace FenraNix.Drawing.Filters
{
    /// <summary>
    /// Represents bitmap filter.
    /// </summary>
    public interface IFilter<T> where T : unmanaged
    {
        /// <summary>
        /// Execute filter.
        /// </summary>
        void Apply(Bitmap<T> bitmap);
    }
}
