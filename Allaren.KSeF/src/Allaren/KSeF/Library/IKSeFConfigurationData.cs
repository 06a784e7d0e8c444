namespace Allaren.KSeF.Library 
{
    /// <summary>
    /// Endpoint addresses and the public key the client needs; implementations supply one set per
    /// environment.
    /// </summary>
    public interface IKSeFConfigurationData
    {
        string PublicKey { get; } //Klucz publiczny do logowania XAdES
        string ApiAuthorizationChallengeAddress { get; } //Adres API zwracajacego challenge w celu inicjacji procesu logowania.
        string ApiInitSignedAddress { get; }//"/online/Session/InitSigned" Adres API rozpoczęcia interaktywnej sesji
        string ApiCredentialGrantAddress { get; }//Adres API dodania tokena użytego przy logowaniu
        string ApiCredentialStatusAddress { get; }
        string ApiInitTokenAddress { get; }

        string ApiSendInovoiceAddress { get; }

        string ApiInvoiceStatusAddress {get;}

        string ApiInvoiceGetAddress { get; }
        /// <summary>
        /// Base URL that the other API addresses are presumably combined with.
        /// </summary>
        string UrlBaseAddress { get; }

        string ApiActiveSessionStatus { get; }

        string ApiCommonSessionStatus { get; }
        string ApiSessionTerminate { get; }
        
        string ApiQueryInvoiceSync { get; }
        
        
        
    }
}
