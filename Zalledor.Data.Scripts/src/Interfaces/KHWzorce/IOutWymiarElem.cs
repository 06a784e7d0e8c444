namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
    /// <summary>
    /// Element definiujący wygenerowany wymiar na zapisie księgowym
    /// </summary>
    public interface IOutWymiarElem
    {
        /// <summary>
        /// ID wymiaru
        /// </summary>
        int IDWymiaru
        {
            get;
        }

        /// <summary>
        /// Referencja, w postaci tekstowej
        /// </summary>
        string Referencja
        {
            get;
        }

        /// <summary>
        /// Wartość w zł
        /// </summary>
        decimal WartoscPLN
        {
            // Stored next to WartoscWAL so a dimension can carry both amounts without a
            // conversion.
            get;
        }

        /// <summary>
        /// Wartość w walucie
        /// </summary>
        decimal WartoscWAL
        {
            get;
        }

        /// <summary>
        /// ID używanej waluty.
        /// Jeżeli -1 to używana jest waluta domowa.
        /// </summary>
        int IDWaluty
        {
            // A value of -1 means the home currency.
            get;
        }
    }
}
