using Zalledor.Data.DB.Tables;

namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
    /// <summary>
    /// Zawiera obiekt opisujący granicę wartości bloku kont. 
    /// </summary>
    public interface IValue
        {
        /// <summary>
        /// Konto, z którego pobierany jest blok.
        /// </summary>
        string KontoWn
            {
            get;
            }

        /// <summary>
        /// Konto, z którego pobierany jest blok.
        /// </summary>
        string KontoMa
        {
            get;
        }

        /// <summary>
        /// Wartość w walucie domowej.
        /// </summary>
        decimal Wartosc
            {
            // Changed by ObnizWartoscOProcent and ZamienWartoscNaPozostala, so read it again after
            // calling either method.
            get;
            }

        /// <summary>
        /// Wartość w walucie.
        /// </summary>
        decimal WartoscWWalucie
        {
            // Set together with Wartosc, so the two amounts must be treated as one pair.
            get;
        }

        /// <summary>
        /// Waluta, używana dla wyszukania bloku.
        /// </summary>
        IWaluta Waluta
        {
            get;
        }

        /// <summary>
        /// Oblicza w sposób określony w definicji wzorca i ustawia właściwość Wartosc i WartoscWWalucie w oparciu o nią.
        /// Powinno wyszukiwać najmniejszą ługą wartość mieszczącą się w pozostałej kwocie bloków kont.
        /// </summary>
        /// <param name="procentObnizenia">procent obniżenia wartości. (0-1)</param>
        void ObnizWartoscOProcent(decimal procentObnizenia);

        /// <summary>
        /// Replaces the current value with the amount still left in the account block.
        /// </summary>
        void ZamienWartoscNaPozostala();

        /// <summary>
        /// Opis zapisu do wygenerowania.
        /// </summary>
            string Opis
            {
            get;
            // The only settable member, so a post-processor can rewrite the entry text before it
            // is generated.
            set;
            }

        /// <summary>
        /// Łącznik między analityką a kontem. 
        /// !Wyłączyć przy definicji bloku!
        /// </summary>
        string Lacznik
        {
            // Read-only, and it links the analytics to the account.
            get;
        }
    }
}
