using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
    /// <summary>
    /// Zapis o wygenerowanym zapisie księgowym
    /// </summary>
    public interface IOutZapisElem
    {
        /// <summary>
        /// Konto. Syntetyczne.
        /// </summary>
        string KontoWn
        {
            get;
        }

        /// <summary>
        /// Konto. Syntetyczne.
        /// </summary>
        string KontoMa
        {
            get;
        }

        /// <summary>
        /// Wartość w zł
        /// </summary>
        decimal WartoscPLN
        {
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
            // As on dimensions, -1 selects the home currency.
            get;
        }

        /// <summary>
        /// Kept as a Fraction rather than a decimal, so the rate is held as a ratio.
        /// </summary>
        Fraction KursWaluty
        {
            get;
        }

        /// <summary>
        /// Numer dowodu księgowego
        /// </summary>
        string NumerDowodu
        {
            get;
        }

        /// <summary>
        /// Opis
        /// </summary>
        string Opis
        {
            get;
        }

        /// <summary>
        /// Kolekcja definiująca wymiary, dla Wn.
        /// </summary>
        IEnumerable<IOutWymiarElem> WymiaryWn
        {
            // The debit and credit dimensions are separate lists, so each side of one entry can
            // carry its own analytics.
            get;
        }

        /// <summary>
        /// Kolekcja definiująca wymiary, dla Ma.
        /// </summary>
        IEnumerable<IOutWymiarElem> WymiaryMa
        {
            get;
        }
    }
}
