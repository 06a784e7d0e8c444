namespace Zalledor.Data.DT.MRP
{
    /// <summary>
    /// Header data of a production order card (KKW) a basket item reads.
    /// </summary>
    public class KKWHeadInfo
    {
        /// <summary>
        /// The value of labour per hour; null when not known.
        /// </summary>
        public decimal? WartoscPracNaGodzine { get; set; }
    }

    /// <summary>
    /// What a basket item needs of the KKW header.
    /// </summary>
    public class KKWHeadInfoParamsIn
    {
    }

    /// <summary>
    /// Extra cost parameters a basket item asks for; null when it needs none.
    /// </summary>
    public class KkwCostParams
    {
    }
}
